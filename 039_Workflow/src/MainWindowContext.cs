/*
 * Acts as the main window's view model: it picks the content object for the selected ribbon tab,
 * routes ribbon commands to the tab that is showing, and serves as the application's issue
 * controller and view host. It also keeps a named-pipe connection to a material library server.
 * Pipe methods marked with NamedPipeApiMethod read a payload and return it paired with a handler.
 * Those handlers update a material group cache held in the application container and refresh open
 * orders when materials change. Connect and disconnect events create and tear down the server API
 * object, and every pipe event is logged into a bounded collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls.Ribbon;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using Quaneren.Common.UI;
using Quaneren.Common.UI.Actipro;
using Quaneren.Common.UI.About;
using Quaneren.Common.UI.Security;
using Quaneren.Common.UI.Updates;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.RibbonInterface;
using GalaSoft.MvvmLight.CommandWpf;
using Unity;
using Unity.Lifetime;
using Workflow.Composition;
using Workflow.Data.FileSource;
using Workflow.Data.Product;
using Workflow.IssueSystem;
using Workflow.Orders.Issues;
using Workflow.ProductCreate;
using Workflow.ProductCreate.Caching;
using Workflow.ProductCreate.Interfaces;
using Workflow.ProductPackaging;
using Workflow.Security;
using Workflow.Welcome;
using Material = Workflow.ProductCreate.Material;

namespace Workflow
{
  [System.Reflection.Obfuscation(Exclude = true)]
  public class MainWindowContext : ObservableObject, IIssueController, IViewHost
  {
    #region Constructor

    /// <summary>
    /// Registers itself before resolving anything, so child objects resolved during construction
    /// already get this instance for IIssueController and IViewHost. It then sets up and starts the
    /// material library connection, and finally picks the Orders tab content.
    /// </summary>
    public MainWindowContext()
    {
      // Register as the in scope issue controller and the view host.  Child controls will be able to
      // resolve these using the UnityContainer
      ApplicationContainer.Default.RegisterInstance(typeof(IIssueController), this);
      ApplicationContainer.Default.RegisterInstance(typeof(IViewHost), this);

      // The title comes from the executing assembly's AssemblyTitleAttribute, so it follows the
      // build metadata rather than a resource string.
      Title = About.GetAttribute<AssemblyTitleAttribute>(Assembly.GetExecutingAssembly()).Title;

      MaterialLibraryClientContext = ApplicationContainer.Default.Resolve<NamedPipeClientContext>(ApplicationContainer.MaterialLibraryClientContext);
      SetupMaterialLibraryClientContext();
      
      // TabChanged ignores the first selection because its OldValue is null, so the starting tab
      // content has to be set here.
      CurrentTabContext = ApplicationContainer.Default.Resolve<Orders.Orders>();
      // The package tab takes the material trees of every order processed, so it subscribes to
      // the orders now rather than when its tab first opens.
      ApplicationContainer.Default.Resolve<Package>();
    }

    #endregion

    #region Fields

    /// <summary>
    /// Holds the server API for the current connection only. MaterialLibraryClientContext_Connected
    /// sets it and MaterialLibraryClientContext_Disconnected clears it, so it is null whenever no
    /// server is connected.
    /// </summary>
    MaterialLibraryServerApi _materialLibraryServerApi;

    /// <summary>
    ///   Collection of the last NamedPipeEvents that have occurred.  The size of this collection will never exceed
    ///   <see cref="MaximumPipeEventCount" />
    /// </summary>
    public ObservableCollection<NamedPipeEvent> PipeEvents { get; } = new ObservableCollection<NamedPipeEvent>();

    #endregion

    #region Properties

    public NamedPipeClientContext MaterialLibraryClientContext { get; }

    public string Title { get; }

    public void GoToView(string tabName)
    {
      // The ribbon manager is null until the view hands over its ribbon through InterfaceWithView.
      // If the cast fails, the call does nothing.
      var ribbonManager = ApplicationContainer.Default.Resolve<RibbonManager>() as ActiproRibbonManager;
      if (ribbonManager != null && ribbonManager.Ribbon.SelectedTab.Name != tabName)
      {
        // First throws if no tab has the given name. Callers must pass an existing tab's Name,
        // such as "ProductsTab".
        ribbonManager.Ribbon.SelectedTab = ribbonManager.Ribbon.Tabs.First(t => t.Name == tabName);
      }
    }
    
    #endregion

    #region Relay Commands
    
    #region Tab Changed

    public RelayCommand<TabPropertyChangedRoutedEventArgs> TabChangedCommand => _tabChangedCommand ??
      (_tabChangedCommand = new RelayCommand<TabPropertyChangedRoutedEventArgs>(TabChanged));

    RelayCommand<TabPropertyChangedRoutedEventArgs> _tabChangedCommand;

    void TabChanged(TabPropertyChangedRoutedEventArgs args)
    {
      // A null old value means the ribbon is making its first selection, and a null new value
      // means nothing is selected. In both cases the current content is kept.
      if (args.OldValue == null || args.NewValue == null)
        return;

      var newTabName = args.NewValue.Name;
      switch (newTabName)
      {
        case "OrdersTab":
          CurrentTabContext = ApplicationContainer.Default.Resolve<Orders.Orders>();
          break;
        case "PackageTab":
          CurrentTabContext = ApplicationContainer.Default.Resolve<Package>();
          break;
        case "ProductsTab":
          // Products gets OnTabSelected before it becomes the current content, so it can prepare
          // before bindings read it. Switching to ProductEditingTab reuses the same Products
          // object without this call.
          var products = ApplicationContainer.Default.Resolve<Products>();
          products.OnTabSelected();
          CurrentTabContext = products;
          break;
        case "ProductEditingTab":
          CurrentTabContext = ApplicationContainer.Default.Resolve<Products>();
          break;
        case "HistoryTab":
          CurrentTabContext = ApplicationContainer.Default.Resolve<Orders.History.History>();
          break;
        case "DebugTab":
          CurrentTabContext = this;
          break;
        default:
          // Any ribbon tab added without a case here fails at selection time. Each new tab needs
          // its content mapped in this switch.
          throw new ArgumentOutOfRangeException($"No content for tab with name {args.NewValue.Name}");
      }
      // The property has a private setter with no notification of its own, so the change is raised
      // once here after the switch.
      RaisePropertyChanged(() => CurrentTabContext);
    }

    public object CurrentTabContext { get; private set; }

    public System.Windows.Controls.Border View { get; private set; }

    /// <summary>
    /// Reports false while the MainView border has not been handed over yet.
    /// </summary>
    public bool HasFocus => View?.IsKeyboardFocusWithin == true;

    #endregion

    #region ContentRenderedCommand

    public RelayCommand ContentRenderedCommand => _contentRendered ??
      (_contentRendered = new RelayCommand(ContentRendered));

    RelayCommand _contentRendered;

    static void ContentRendered()
    {
      // A closed main window stops all later start-up steps. Update notifications run only when
      // the product is unlocked, while the config check runs whenever the window stays open.
      var result = Rights.Management.DisplayUnlockDialog(ApplicationContainer.MainWindow);
      if (result == UnlockDialogResult.OwnerWindowClosed)
        return;

      if (Rights.Management.GetUnlockStatus() == Quaneren.Security.PermissionStatus.Unlocked)
        UpdateManager.DisplayUpdateNotifications(ApplicationContainer.MainWindow, Rights.Management, 
          AppSettings.Default.UpdateQueryFrequencySetting);

      var configFileSource = ApplicationContainer.Default.Resolve<ConfigFileSource>();
      if (!configFileSource.GetConfig().HasAllRequiredData())
        WelcomeDialog.ShowDialog(ApplicationContainer.MainWindow, configFileSource);
    }
    #endregion

    #region InterfaceWithView

    /// <summary>
    /// The view passes named elements here after it loads. Names other than the two cases are
    /// ignored, and a wrong instance type throws InvalidCastException.
    /// </summary>
    public void InterfaceWithView(string name, object instance)
    {
      switch (name)
      {
        // Giving the ribbon to the manager is what lets GoToView, MoveAll and MoveSelected read
        // the selected tab.
        case "MainRibbon":
          ((ActiproRibbonManager) ApplicationContainer.Default.Resolve<RibbonManager>()).Ribbon =
            (Ribbon) instance;
          break;
        // The border around the tab content is the view this host shows.
        case "MainView":
          View = (System.Windows.Controls.Border) instance;
          break;
      }
    }

    #endregion

    #region MoveAll

    public RelayCommand MoveAllCommand => _moveAllCommand ??
                                          (_moveAllCommand = new RelayCommand(MoveAll));

    RelayCommand _moveAllCommand;

    /// <summary>
    /// Sends the action to whichever tab is selected. On tabs other than the two cases nothing
    /// happens, and each target command runs only when its CanExecute allows it.
    /// </summary>
    void MoveAll()
    {
      var mainRibbon = ApplicationContainer.Default.Resolve<RibbonManager>() as ActiproRibbonManager;
      if (mainRibbon == null)
        return;

      var tabName = mainRibbon.Ribbon.SelectedTab.Name;
      switch (tabName)
      {
        case "PackageTab":
          var package = ApplicationContainer.Default.Resolve<Package>();
          if (package.MoveAllToDestinationCommand.CanExecute(null))
            package.MoveAllToDestinationCommand.Execute(null);
          break;
        case "ProductEditingTab":
          var products = ApplicationContainer.Default.Resolve<Products>();
          // IsEditingProduct is tested first, so CurrentProduct is not read when no product is
          // open for editing.
          if (products.IsEditingProduct && products.CurrentProduct.AddAllToCurrentMaterialCommand.CanExecute(null))
            products.CurrentProduct.AddAllToCurrentMaterialCommand.Execute(null);
          break;
      }
    }

    #endregion

    #region MoveSelected

    public RelayCommand MoveSelectedCommand => _moveSelectedCommand ?? (_moveSelectedCommand = new RelayCommand(MoveSelected));
    RelayCommand _moveSelectedCommand;

    /// <summary>
    /// Works like MoveAll but uses the selection-based commands. Package moves the selected items
    /// to its destination, and product editing adds the selected items to the current material.
    /// </summary>
    void MoveSelected()
    {
      var mainRibbon = ApplicationContainer.Default.Resolve<RibbonManager>() as ActiproRibbonManager;
      if (mainRibbon == null)
        return;

      var tabName = mainRibbon.Ribbon.SelectedTab.Name;
      switch (tabName)
      {
        case "PackageTab":
          var package = ApplicationContainer.Default.Resolve<Package>();
          if (package.MoveSelectedToDestinationCommand.CanExecute(null))
            package.MoveSelectedToDestinationCommand.Execute(null);
          break;
        case "ProductEditingTab":
          var products = ApplicationContainer.Default.Resolve<Products>();
          if (products.IsEditingProduct && products.CurrentProduct.AddSelectedToMaterialCommand.CanExecute(null))
            products.CurrentProduct.AddSelectedToMaterialCommand.Execute(null);
          break;
      }
    }

    #endregion

    #region Exit

    public RelayCommand ExitCommand => _exitCommand ?? (_exitCommand = new RelayCommand(Exit));

    RelayCommand _exitCommand;

    void Exit()
    {
      ApplicationContainer.MainWindow.Close();
    }

    #endregion

    #endregion

    #region Issue Handling

    #region Issue Handling Utilities

    /// <summary>
    /// Keeps the product open when it is already the selected one. Otherwise, in edit mode, it
    /// closes the product being edited so a different one can be opened.
    /// </summary>
    static void CloseCurrentProductExcept(Products products, ProductUiContainer product)
    {
      if (ReferenceEquals(products.SelectedProduct, product))
        return;

      if (products.CreateMode == Mode.Edit)
        products.CurrentProduct?.CloseProductCommand.Execute(null);
    }

    /// <summary>
    /// Enters edit mode only when not already in it, so a second call does not run EditCommand
    /// again.
    /// </summary>
    static void OpenSelectedProduct(Products products)
    {
      if (products.CreateMode != Mode.Edit)
        products.EditCommand.Execute(null);
    }

    /// <summary>
    /// Two issues are related only when both are the same kind (pattern or nest) and share both the
    /// product id and the material name. For example, two PatternMissingIssue items for product 7
    /// and material "Cotton" match, but a pattern issue and a nest issue never match.
    /// </summary>
    static bool IsRelatedProductAndMaterialIssue(Issue issue1, Issue issue2)
    {
      switch (issue1)
      {
        case PatternMissingIssue i1 when issue2 is PatternMissingIssue i2:
          return i1.ProductId == i2.ProductId && i1.MaterialName == i2.MaterialName;
        case NestMissingIssue i1 when issue2 is NestMissingIssue i2:
          return i1.ProductId == i2.ProductId && i1.MaterialName == i2.MaterialName;
      }
      return false;
    }

    static string GetMaterialNameFromIssue(Issue issue)
    {
      // Returns null for issue types other than the two material issues. That makes
      // SelectMaterialInProduct stop without selecting anything.
      return (issue as PatternMissingIssue)?.MaterialName ?? (issue as NestMissingIssue)?.MaterialName;
    }

    #endregion

    /// <summary>
    /// Returns the material named by the issue in the open product, or null when the issue names no
    /// material or the product lacks it. In the missing case it shows an error. It then asks for
    /// removal of this issue and of every related issue for the same product and material, since
    /// none of them can be navigated to.
    /// </summary>
    Material SelectMaterialInProduct(IProducts products, Issue issue)
    {
      var materialName = GetMaterialNameFromIssue(issue);
      if (string.IsNullOrWhiteSpace(materialName))
        return null;

      // The lookup result is assigned to SelectedMaterial straight away, so a missing material
      // also clears the selection.
      var material =
        products.CurrentProduct.SelectedMaterial = products.CurrentProduct.Materials
          .FirstOrDefault(m => m.Name == materialName);
      if (material == null)
      {
        UniformMessageBox.ShowError(string.Format(Properties.Resources.UnableToFindMaterial, materialName));
        IssueRemovalRequested?.Invoke(this, new IssueRemovalRequestEventArgs(issue, IsRelatedProductAndMaterialIssue));
        return null;
      }
      if (!ReferenceEquals(products.CurrentProduct.SelectedMaterial, material))
        products.CurrentProduct.SelectedMaterial = material;

      return material;
    }

    /// <summary>
    /// Selects the pattern with the issue's PatternId. If none matches, only this issue is removed,
    /// unlike a missing material, which removes all related issues.
    /// </summary>
    void SelectMaterialPatternInProduct(Material material, PatternMissingIssue issue)
    {
      var pattern = material.Patterns.FirstOrDefault(p => p.PatternId == issue.PatternId);
      if (pattern == null)
      {
        UniformMessageBox.ShowError(string.Format(Properties.Resources.UnableToFindPatternInMaterial, issue.PatternName, issue.MaterialName));
        IssueRemovalRequested?.Invoke(this, new IssueRemovalRequestEventArgs(issue));
        return;
      }
      if (!ReferenceEquals(material.SelectedPattern, pattern))
        material.SelectedPattern = pattern;
    }

    /// <summary>
    /// Mirrors SelectMaterialPatternInProduct for nests, matching on NestId.
    /// </summary>
    void SelectMaterialNestInProduct(Material material, NestMissingIssue issue)
    {
      var nest = material.Nests.FirstOrDefault(n => n.NestId == issue.NestId);
      if (nest == null)
      {
        UniformMessageBox.ShowError(string.Format(Properties.Resources.UnableToFindNestInMaterial, issue.NestName, issue.MaterialName));
        IssueRemovalRequested?.Invoke(this, new IssueRemovalRequestEventArgs(issue));
        return;
      }
      if (!ReferenceEquals(material.SelectedNest, nest))
        material.SelectedNest = nest;
    }

    /// <summary>
    /// Navigation runs in a fixed order. It finds the product in the cache, switches to the
    /// Products tab, closes any other product being edited, selects and opens this one, and only
    /// then selects the material and the pattern or nest. The later steps read CurrentProduct,
    /// which exists only after OpenSelectedProduct.
    /// </summary>
    void ViewOrderProcessingIssue(OrderProcessingIssue issue)
    {
      var products = ApplicationContainer.Default.Resolve<Products>();
      var product = ProductCache.Default.GetProductContainer(issue.ProductId);
      // A product missing from the cache stops navigation before the tab changes, so the user
      // stays where they were.
      if (product == null)
      {
        UniformMessageBox.ShowError(string.Format(Properties.Resources.UnableToFindProduct, issue.ProductId));
        return;
      }

      GoToView("ProductsTab");
      CloseCurrentProductExcept(products, product);
      products.SelectedProduct = product;
      OpenSelectedProduct(products);

      // Force the IssueController for the current product to be the issue's controller.
      // This allows ViewIssue to be called by the product's controls during
      // navigation.
      products.CurrentProduct.IssueController = issue.IssueController;

      var material = SelectMaterialInProduct(products, issue);
      if (material == null)
        return;

      switch (issue)
      {
        case PatternMissingIssue patternIssue:
          SelectMaterialPatternInProduct(material, patternIssue);
          break;
        case NestMissingIssue nestIssue:
          SelectMaterialNestInProduct(material, nestIssue);
          break;
      }
    }

    /// <summary>
    /// Only OrderProcessingIssue is handled. Any other issue type is ignored.
    /// </summary>
    public void ViewIssue(Issue issue)
    {
      switch (issue)
      {
        case OrderProcessingIssue orderProcessingIssue:
          ViewOrderProcessingIssue(orderProcessingIssue);
          break;
      }
    }

    public event EventHandler<EventArgs> IssueResolved;

    public void ResolvedIssue(EventArgs e)
    {
      IssueResolved?.Invoke(this, e);
    }

    public event EventHandler<IssueRemovalRequestEventArgs> IssueRemovalRequested;

    /// <summary>
    /// Subscribers receive the predicate and decide which issues match it. This object only raises
    /// the event.
    /// </summary>
    public void RequestIssueRemoval(Func<Issue, bool> predicate)
    {
      IssueRemovalRequested?.Invoke(this, new IssueRemovalRequestEventArgs(predicate));
    }

    /// <summary>
    /// When the data is a WorkflowProduct, it refreshes each order file that has a product order
    /// for that product id. The loop runs over a copied list, so any change RefreshOrder makes to
    /// OrderFiles does not disturb the enumeration.
    /// </summary>
    public void ResolvedAllIssues(object data)
    {
      if (data is WorkflowProduct product)
      {
        var orders = ApplicationContainer.Default.Resolve<Orders.Orders>();
        foreach (var order in orders.OrderFiles.Where(o => o.ProductOrders.Any(o2 => o2.ProductId == product.ProductId)).ToList())
          orders.RefreshOrder(order);
      }
    }
    #endregion

    public object GetService(Type serviceType)
    {
      return null;
    }

    #region Pipe

    /// <summary>
    /// Saves the chosen server name to settings, so SetupMaterialLibraryClientContext restores it
    /// on the next start.
    /// </summary>
    static void MaterialLibraryClientContext_ServerNameChanged(object sender, EventArgs e)
    {
      var context = (NamedPipeClientContext)sender;
      AppSettings.Default.MaterialLibraryServerName = context.SelectedServerNameItem.ServerName;
    }

    static void MaterialLibraryClientContext_ServerNamesChanged(object sender, EventArgs e)
    {
      var context = (NamedPipeClientContext)sender;
      AppSettings.Default.MaterialLibraryServerNames.Clear();
      // Embedded server entries are excluded from the saved list. Only the other entries are
      // written back to settings.
      AppSettings.Default.MaterialLibraryServerNames.AddRange(context.ServerNameItems.Where(i => !i.IsEmbedded));
    }

    #region Api Methods

    /// <summary>
    /// The handshake reply is a newline-separated list of method names the server supports, stored
    /// read-only on the API. The API is then asked for the root material group. The callback
    /// registers the root group cache when the reply is RootMaterialGroupData and returns false for
    /// any other data, registering nothing. The container instance is the one Connected registered,
    /// which is the same object as the field.
    /// </summary>
    void FinishApiHandshake(NamedPipeBase pipe, string data)
    {
      _materialLibraryServerApi.SupportedApiMethods = data.Split('\n').ToList().AsReadOnly();

      var materialLibraryServerApi = ApplicationContainer.Default.Resolve<MaterialLibraryServerApi>();
      materialLibraryServerApi?.GetRootMaterialGroup(this, (_, d) =>
        {
          if (!(d is RootMaterialGroupData rootData))
            return false;

          ApplicationContainer.Default.RegisterMaterialLibraryRootGroupCache(rootData.Root);
          return true;
        },
          null);
    }

    /// <summary>
    /// Each NamedPipeApiMethod overload here follows the same pattern. It only reads the payload
    /// from the pipe and returns it wrapped with the matching handler overload, which does the
    /// actual work.
    /// </summary>
    [NamedPipeApiMethod]
    NamedPipeApiMethodResult FinishApiHandshake(NamedPipeBase pipe)
    {
      return new NamedPipeApiMethodResult<string>(FinishApiHandshake, pipe.ReadString());
    }

    static void ReadMessage(NamedPipeBase a, MessageData data)
    {
      // Each message type maps to the message box of the same kind. An unknown type throws
      // ArgumentOutOfRangeException.
      switch (data.MessageType)
      {
        case MessageType.Normal:
          UniformMessageBox.ShowInformation(data.Message);
          break;
        case MessageType.Confirmation:
          UniformMessageBox.ShowConfirmation(data.Message);
          break;
        case MessageType.Warning:
          UniformMessageBox.ShowWarning(data.Message);
          break;
        case MessageType.Error:
          UniformMessageBox.ShowError(data.Message);
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    [NamedPipeApiMethod]
    NamedPipeApiMethodResult ReadMessage(NamedPipeBase pipe)
    {
      var data = pipe.ReadBytesAndDeserialize<MessageData>();
      return new NamedPipeApiMethodResult<MessageData>(ReadMessage, data);
    }

    /// <summary>
    /// Asks for a fresh root group and, on a RootMaterialGroupData reply, unregisters the old cache
    /// before registering the new root. The cached library is replaced rather than merged.
    /// </summary>
    void ReloadLibraryCallback(NamedPipeBase pipe)
    {
      var materialLibraryServerApi = ApplicationContainer.Default.Resolve<MaterialLibraryServerApi>();
      materialLibraryServerApi?.GetRootMaterialGroup(this, (_, d) =>
        {
          if (!(d is RootMaterialGroupData data))
            return false;

          ApplicationContainer.Default.UnregisterMaterialLibraryRootGroupCache();
          ApplicationContainer.Default.RegisterMaterialLibraryRootGroupCache(data.Root);
          return true;
        },
          null);
    }

    [NamedPipeApiMethod]
    NamedPipeApiMethodResult ReloadLibrary(NamedPipeBase pipe)
    {
      return new NamedPipeApiMethodResult(ReloadLibraryCallback);
    }

    /// <summary>
    /// Passes the reply to the server API's ProcessFunctions under the name "GetRootMaterialGroup",
    /// together with the data. The two handlers that follow do the same with their own names.
    /// </summary>
    static void ReadRootMaterialGroup(NamedPipeBase a, RootMaterialGroupData data)
    {
      var materialLibraryServerApi = ApplicationContainer.Default.Resolve<MaterialLibraryServerApi>();
      materialLibraryServerApi?.ProcessFunctions("GetRootMaterialGroup", data);
    }

    [NamedPipeApiMethod]
    NamedPipeApiMethodResult ReadRootMaterialGroup(NamedPipeBase pipe)
    {
      var data = pipe.ReadBytesAndDeserialize<RootMaterialGroupData>();
      return new NamedPipeApiMethodResult<RootMaterialGroupData>(ReadRootMaterialGroup, data);
    }

    static void ReadMaterialTemplate(NamedPipeBase a, RollTemplate data)
    {
      var materialLibraryServerApi = ApplicationContainer.Default.Resolve<MaterialLibraryServerApi>();
      materialLibraryServerApi?.ProcessFunctions("GetMaterialTemplates", data);
    }

    [NamedPipeApiMethod]
    NamedPipeApiMethodResult ReadMaterialTemplate(NamedPipeBase pipe)
    {
      var data = pipe.ReadBytesAndDeserialize<RollTemplate>();
      return new NamedPipeApiMethodResult<RollTemplate>(ReadMaterialTemplate, data);
    }

    /// <summary>
    /// Drops everything up to and including the first backslash. For example, "Root\Fabrics\Cotton"
    /// has its first backslash at index 4, so the substring starts at 5 with length 19 - 4 - 1 =
    /// 14, giving "Fabrics\Cotton". A path without a backslash is returned unchanged.
    /// </summary>
    static string RemoveRootFromGroupPath(string groupPath)
    {
      var index = groupPath.IndexOf('\\');
      return index != -1 ? groupPath.Substring(index + 1, groupPath.Length - index - 1) : groupPath;
    }

    /// <summary>
    /// Adds the new material to its group in the cached library. Nothing is added if the cache is
    /// missing, the group path does not resolve, or the tab-delimited data does not parse into a
    /// template. Orders are then refreshed only when order verification is shown and orders cannot
    /// yet be processed. Only invalid orders are refreshed, since only they can be fixed by a newly
    /// added material.
    /// </summary>
    static void ReadMaterialAdded(NamedPipeBase a, MaterialAddedData data)
    {
      if (!((IUnityContainer)ApplicationContainer.Default).IsRegistered(typeof(MaterialGroup), ApplicationContainer.MaterialLibraryRootGroupCacheName))
      {
        UniformMessageBox.ShowWarning(Properties.Resources.WorkflowOutOfSyncWithMaterialLibrary);
        return;
      }

      var root = ApplicationContainer.Default.Resolve<MaterialGroup>(ApplicationContainer.MaterialLibraryRootGroupCacheName);
      // The group path is sent with its root segment, so that segment is stripped before resolving
      // the path from the cached root.
      var group = root.GetGroupFromPath(RemoveRootFromGroupPath(data.GroupPath));
      if (group == null)
      {
        UniformMessageBox.ShowWarning(Properties.Resources.WorkflowOutOfSyncWithMaterialLibrary);
        return;
      }

      var template = Library.GetMaterialTemplate(data.TabDelimitedData);
      if (template == null)
      {
        UniformMessageBox.ShowError(Properties.Resources.InvalidMaterialDataFromMaterialLibraryServer);
        return;
      }

      group.AddMaterial(template);
      var orders = ApplicationContainer.Default.Resolve<Orders.Orders>();
      if (!orders.ViewOrderVerification || orders.CanProcessOrders())
        return;

      foreach (var order in orders.OrderFiles.ToList())
        if (!order.IsOrderValid)
          orders.RefreshOrder(order);
    }

    [NamedPipeApiMethod]
    NamedPipeApiMethodResult ReadMaterialAdded(NamedPipeBase pipe)
    {
      var data = pipe.ReadBytesAndDeserialize<MaterialAddedData>();
      return new NamedPipeApiMethodResult<MaterialAddedData>(ReadMaterialAdded, data);
    }

    /// <summary>
    /// Removes each listed material from its own group in the cache. The first id not found shows a
    /// warning and stops. Materials already removed stay removed, and orders are not refreshed in
    /// that case.
    /// </summary>
    static void ReadMaterialsRemoved(NamedPipeBase a, MaterialsRemovedData data)
    {
      if (!((IUnityContainer)ApplicationContainer.Default).IsRegistered(typeof(MaterialGroup), ApplicationContainer.MaterialLibraryRootGroupCacheName))
      {
        UniformMessageBox.ShowWarning(Properties.Resources.WorkflowOutOfSyncWithMaterialLibrary);
        return;
      }

      var root = ApplicationContainer.Default.Resolve<MaterialGroup>(ApplicationContainer.MaterialLibraryRootGroupCacheName);
      foreach (var materialId in data.MaterialIds)
      {
        var member = root.GetMaterialGroupMember(materialId);
        if (member == null)
        {
          UniformMessageBox.ShowWarning(Properties.Resources.WorkflowOutOfSyncWithMaterialLibrary);
          return;
        }

        member.Group.RemoveMaterial(member.Template);
      }

      var orders = ApplicationContainer.Default.Resolve<Orders.Orders>();
      // A removal can invalidate any order, so every order file is refreshed, not just the invalid
      // ones.
      foreach (var order in orders.OrderFiles.ToList())
        orders.RefreshOrder(order);
    }

    [NamedPipeApiMethod]
    NamedPipeApiMethodResult ReadMaterialsRemoved(NamedPipeBase pipe)
    {
      var data = pipe.ReadBytesAndDeserialize<MaterialsRemovedData>();
      return new NamedPipeApiMethodResult<MaterialsRemovedData>(ReadMaterialsRemoved, data);
    }

    /// <summary>
    /// The old id is captured before requesting the new template, because the replacement happens
    /// later in the reply callback. There the template for NewMaterialId replaces the cached entry
    /// for OldMaterialId in the same group. If the old id is not cached, the template goes into the
    /// root's first group. All orders are then refreshed.
    /// </summary>
    void ReadMaterialUpdated(NamedPipeBase a, MaterialUpdatedData data)
    {
      var oldMaterialId = data.OldMaterialId;
      var materialLibraryServerApi = ApplicationContainer.Default.Resolve<MaterialLibraryServerApi>();
      materialLibraryServerApi?.GetMaterialTemplates(data.NewMaterialId, this,
        (l, d) =>
        {
          if (!(d is RollTemplate template))
            return false;

          if (!((IUnityContainer)ApplicationContainer.Default).IsRegistered(typeof(MaterialGroup), ApplicationContainer.MaterialLibraryRootGroupCacheName))
          {
            UniformMessageBox.ShowWarning(Properties.Resources.WorkflowOutOfSyncWithMaterialLibrary);
            return false;
          }

          var root = ApplicationContainer.Default.Resolve<MaterialGroup>(ApplicationContainer.MaterialLibraryRootGroupCacheName);
          var member = root.GetMaterialGroupMember(oldMaterialId);
          if (member != null)
            member.Group.ReplaceMaterial(member.Template, template);
          else
          {
            // It's possible that the material being updated is new.  We'll throw it into the first group we have
            root.Groups.First().AddMaterial(template);
          }

          var orders = ApplicationContainer.Default.Resolve<Orders.Orders>();
          foreach (var order in orders.OrderFiles.ToList())
            orders.RefreshOrder(order);

          return true;
        },
        null);
    }

    [NamedPipeApiMethod]
    NamedPipeApiMethodResult ReadMaterialUpdated(NamedPipeBase pipe)
    {
      var data = pipe.ReadBytesAndDeserialize<MaterialUpdatedData>();
      return new NamedPipeApiMethodResult<MaterialUpdatedData>(ReadMaterialUpdated, data);
    }

    /// <summary>
    /// Only the orders are refreshed for a texture change. The cached material tree is left as it
    /// is.
    /// </summary>
    static void ReadMaterialTextureUpdated(NamedPipeBase a, MaterialTextureUpdatedData data)
    {
      var orders = ApplicationContainer.Default.Resolve<Orders.Orders>();
      foreach (var order in orders.OrderFiles.ToList())
        orders.RefreshOrder(order);
    }

    [NamedPipeApiMethod]
    NamedPipeApiMethodResult ReadMaterialTextureUpdated(NamedPipeBase pipe)
    {
      var data = pipe.ReadBytesAndDeserialize<MaterialTextureUpdatedData>();
      return new NamedPipeApiMethodResult<MaterialTextureUpdatedData>(ReadMaterialTextureUpdated, data);
    }

    static void ReadMaterialTextureStrip(NamedPipeBase a, MaterialTextureStripData data)
    {
      var materialLibraryServerApi = ApplicationContainer.Default.Resolve<MaterialLibraryServerApi>();
      materialLibraryServerApi?.ProcessFunctions("GetMaterialTextureStrip", data);
    }

    [NamedPipeApiMethod]
    NamedPipeApiMethodResult ReadMaterialTextureStrip(NamedPipeBase pipe)
    {
      var data = pipe.ReadBytesAndDeserialize<MaterialTextureStripData>();
      return new NamedPipeApiMethodResult<MaterialTextureStripData>(ReadMaterialTextureStrip, data);
    }

    [NamedPipeApiMethod]
    NamedPipeApiMethodResult ReadDiscreteArchive(NamedPipeBase pipe)
    {
      // The archive payload is read off the pipe but not used, and no handler is returned.
      pipe.ReadBytesAndDeserialize<DiscreteArchiveData>();
      return NamedPipeApiMethodResult.None;
    }

    #endregion

    /// <summary>
    /// Once PipeEvents holds 100 entries, each new event drops the oldest, so the count stays at
    /// 100.
    /// </summary>
    const int MaximumPipeEventCount = 100;

    void AddPipeEvent(NamedPipeEvent pipeEvent)
    {
      // Removing index 0 drops the oldest event, since events are always appended at the end.
      if (PipeEvents.Count >= MaximumPipeEventCount)
        PipeEvents.RemoveAt(0);

      PipeEvents.Add(pipeEvent);
    }

    static void Dispatch(Action action)
    {
      // BeginInvoke queues the action at Background priority and returns at once, so the calling
      // pipe thread does not wait for the UI.
      Application.Current.Dispatcher.BeginInvoke(action, System.Windows.Threading.DispatcherPriority.Background);
    }

    /// <summary>
    /// PipeEvents is an ObservableCollection that the UI can bind to, so it is changed on the
    /// dispatcher thread. Calls already on that thread add directly, and calls from any other
    /// thread are queued through Dispatch.
    /// </summary>
    void LogMaterialLibraryEvent(NamedPipeEvent pipeEvent)
    {
      if (Application.Current.Dispatcher?.Thread.Equals(Thread.CurrentThread) == true)
      {
        AddPipeEvent(pipeEvent);
        return;
      }
      Dispatch(() => AddPipeEvent(pipeEvent));
    }

    void LogMaterialLibraryEvent(string message, string data = null, 
      NamedPipeEventDirection direction = NamedPipeEventDirection.Receive, NamedPipeEventIcon icon = NamedPipeEventIcon.Normal)
    {
      // Events are dropped while no pipe exists, because each event records the pipe's name.
      if (MaterialLibraryClientContext.Pipe == null)
        return;

      LogMaterialLibraryEvent(new NamedPipeEvent(MaterialLibraryClientContext.Pipe.PipeName, message, data, direction, icon));
    }

    void MaterialLibraryClientContext_Connected(object sender, EventArgs e)
    {
      var context = ((NamedPipeClientContext)sender);
      // A new API object is built for each connection with the UI dispatcher, this object, the
      // connected pipe and the logging callback. The handshake starts before the object is
      // registered in the container.
      _materialLibraryServerApi = new MaterialLibraryServerApi(Application.Current.Dispatcher, this, context.Pipe, LogMaterialLibraryEvent);

      _materialLibraryServerApi.BeginApiHandshake();

      // The lifetime manager is kept in a field so MaterialLibraryClientContext_Disconnected can
      // remove this exact registration.
      _materialLibraryServerApiLifetimeManager = new SingletonLifetimeManager();
      ApplicationContainer.Default.RegisterInstance(typeof(MaterialLibraryServerApi), _materialLibraryServerApi, _materialLibraryServerApiLifetimeManager);
    }

    /// <summary>
    /// Removing the lifetime manager's value and disposing it drops the container's reference to
    /// the old API. Unregistering the root group cache makes later material events report being out
    /// of sync until a new connection loads a new root.
    /// </summary>
    void MaterialLibraryClientContext_Disconnected(object sender, NamedPipeDisconnectedEventArgs e)
    {
      _materialLibraryServerApi?.Cleanup();
      _materialLibraryServerApi = null;

      _materialLibraryServerApiLifetimeManager?.RemoveValue();
      _materialLibraryServerApiLifetimeManager?.Dispose();
      _materialLibraryServerApiLifetimeManager = null;

      ApplicationContainer.Default.UnregisterMaterialLibraryRootGroupCache();
    }

    static void OnMaterialLibraryConnectionFailed()
    {
      UniformMessageBox.ShowWarning(Properties.Resources.FailedConnectingToMaterialLibrary);
    }

    static void MaterialLibraryClientContext_ConnectionFailed(object sender, NewServerResultsEventArgs e)
    {
      // The warning is posted through the dispatcher instead of being shown directly from the
      // event handler.
      Dispatch(OnMaterialLibraryConnectionFailed);
    }

    /// <summary>
    /// Saved server names and the selected server are restored before the handlers are attached, so
    /// change events raised while restoring do not write back to settings. ConnectToServer comes
    /// last so the Connected handler is already attached when a connection succeeds.
    /// </summary>
    void SetupMaterialLibraryClientContext()
    {
      MaterialLibraryClientContext.AddServerNames(AppSettings.Default.MaterialLibraryServerNames);
      MaterialLibraryClientContext.ServerName = AppSettings.Default.MaterialLibraryServerName;
      MaterialLibraryClientContext.ServerNameChanged += MaterialLibraryClientContext_ServerNameChanged;
      MaterialLibraryClientContext.ServerNamesChanged += MaterialLibraryClientContext_ServerNamesChanged;
      MaterialLibraryClientContext.Connected += MaterialLibraryClientContext_Connected;
      MaterialLibraryClientContext.Disconnected += MaterialLibraryClientContext_Disconnected;
      MaterialLibraryClientContext.ConnectionFailed += MaterialLibraryClientContext_ConnectionFailed;
      
      MaterialLibraryClientContext.DiscoverDescription = Quaneren.Presentation.Core.Properties.Resources.DiscoverMaterialLibraryDescription;
      MaterialLibraryClientContext.ConnectDescription = Quaneren.Presentation.Core.Properties.Resources.ConnectToMaterialLibraryDescription;
      MaterialLibraryClientContext.DisconnectDescription = Quaneren.Presentation.Core.Properties.Resources.DisconnectFromMaterialLibraryDescription;
      MaterialLibraryClientContext.CancelConnectingDescription = Quaneren.Presentation.Core.Properties.Resources.CancelConnectingToMaterialLibraryDescription;
      MaterialLibraryClientContext.ConnectToServer();
    }

    /// <summary>
    /// Detaches every handler that SetupMaterialLibraryClientContext attached before cleaning up
    /// the context, so no connection event reaches this object during or after teardown.
    /// </summary>
    void CleanupMaterialLibraryClientContext()
    {
      MaterialLibraryClientContext.ServerNameChanged -= MaterialLibraryClientContext_ServerNameChanged;
      MaterialLibraryClientContext.ServerNamesChanged -= MaterialLibraryClientContext_ServerNamesChanged;
      MaterialLibraryClientContext.Connected -= MaterialLibraryClientContext_Connected;
      MaterialLibraryClientContext.Disconnected -= MaterialLibraryClientContext_Disconnected;
      MaterialLibraryClientContext.ConnectionFailed -= MaterialLibraryClientContext_ConnectionFailed;

      MaterialLibraryClientContext.Cleanup();
    }

    SingletonLifetimeManager _materialLibraryServerApiLifetimeManager;

    #endregion

    /// <summary>
    /// The pipe context is cleaned up before the base cleanup runs.
    /// </summary>
    public override void Cleanup()
    {
      CleanupMaterialLibraryClientContext();
      base.Cleanup();
    }
  }
}
