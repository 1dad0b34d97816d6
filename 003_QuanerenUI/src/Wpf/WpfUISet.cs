using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PathIO = System.IO.Path;
using Rectangle = System.Windows.Shapes.Rectangle;
using Shape = System.Windows.Shapes.Shape;
using Expander = System.Windows.Controls.Expander;
using TextBlock = System.Windows.Controls.TextBlock;

namespace Quaneren.UI.Wpf
{
    /// <summary>
    /// Represents a loaded and usable version of a UISet.
    /// </summary>
    public class WpfUISet
    {
        /// <summary>
        /// A resource dictionary containing images of the UISet.
        /// </summary>
        ResourceDictionary _images = new ResourceDictionary();
        
        /// <summary>
        /// Constructs a new, empty UISet.
        /// </summary>
        /// <param name="inputBindings">An InputBindingCollection to store shortcuts in.</param>
        /// <param name="commandBindings">A CommandBindingCollection to store commands in.</param>
        public WpfUISet(InputBindingCollection inputBindings, CommandBindingCollection commandBindings)
        {
            _toolBarTray = new List<ToolBar>();
            _sidePanel = new List<UIElement>();
            _menuItems = new List<MenuItem>();
            _inputBindings = inputBindings;
            _commandBindings = commandBindings;
        }

        /// <summary>
        /// A list of toolbars for our toolbar tray.
        /// </summary>
        List<ToolBar> _toolBarTray;

        /// <summary>
        /// A list of UI elements for our side panel.
        /// </summary>
        List<UIElement> _sidePanel;

        /// <summary>
        /// A list of menu items for our menu.
        /// </summary>
        List<MenuItem> _menuItems;

        /// <summary>
        /// A list of command presets in this UISet.
        /// </summary>
        List<CommandPreset> _commandPresets = new List<CommandPreset>();

        /// <summary>
        /// A list of commands that get assigned to this UISet.
        /// </summary>
        ICommandCollection _commandCollection;

        /// <summary>
        /// A list of input bindings to assign to the UISet.
        /// </summary>
        InputBindingCollection _inputBindings;

        /// <summary>
        /// A list of command bindings to assign to the UISet.
        /// </summary>
        CommandBindingCollection _commandBindings;

        /// <summary>
        /// A list of attribute elements from the UISet, if it has any.
        /// </summary>
        List<UIElement> _attributes;

        /// <summary>
        /// A search helper to find items within this UISet.
        /// </summary>
        SearchHelper _searchHelper = new SearchHelper();

        /// <summary>
        /// Gets the toolbar tray provided by the UISet.
        /// </summary>
        public IEnumerable<ToolBar> ToolBarTray { get { return _toolBarTray; } }

        /// <summary>
        /// Gets the side panel provided by the UISet.
        /// </summary>
        public IEnumerable<UIElement> SidePanel { get { return _sidePanel; } }

        /// <summary>
        /// Gets the menu from the UISet.
        /// </summary>
        public IEnumerable<MenuItem> MenuItems { get { return _menuItems; } }

        /// <summary>
        /// Gets or sets the command collection bound to this UISet.
        /// </summary>
        public ICommandCollection CommandCollection
        {
            get { return _commandCollection; }
            set { _commandCollection = value; }
        }

        /// <summary>
        /// Gets the input bindings of this UISet.
        /// </summary>
        public InputBindingCollection InputBindings { get { return _inputBindings; } }

        /// <summary>
        /// Gets the command bindings of this UISet.
        /// </summary>
        public CommandBindingCollection CommandBindings { get { return _commandBindings; } }

        /// <summary>
        /// Gets the search helper of this UISet.
        /// </summary>
        public SearchHelper SearchHelper { get { return _searchHelper; } }

        /// <summary>
        /// Clears the current UISet of all elements.
        /// </summary>
        public void Clear()
        {
            // Clear() leaves the command bindings and the command collection in place. Only the
            // loaded UI content, the input bindings, the caches and the counters are reset.
            _searchHelper.Clear();
            _inputBindings.Clear();
            _menuItems.Clear();
            _sidePanel.Clear();
            _toolBarTray.Clear();
            _commandPresets.Clear();
            if(_attributes != null) _attributes.Clear();
            _images.Clear();
            _linkStack.Clear();
            // Resetting the counter restarts generated menu names at Menu1 for the next load.
            _iMenu = 0;
        }

        /// <summary>
        /// Given a series of paths, loads a UISet resource dictionary.
        /// </summary>
        /// <param name="paths">Paths to the multiple UISet resource dictionaries.</param>
        public static ResourceDictionary LoadUISetResources(params string[] paths)
        {
            ResourceDictionary dict = new ResourceDictionary();

            // Draining the enumerator runs the whole progressive load synchronously. The yielded
            // progress values are thrown away, and the dictionary is full once the loop ends.
            foreach (double d in LoadUISetResourcesBackground(dict, paths))
                ;

            return dict;
        }

        /// <summary>
        /// Loads UISet resources from multiple paths.
        /// </summary>
        /// <param name="dict">A resource dictionary to populate with UISet resources.</param>
        /// <param name="paths">Paths to the multiple UISet resource dictionaries.</param>
        public static IEnumerable<double> LoadUISetResourcesBackground(ResourceDictionary dict, params string[] paths)
        {
            // A null path list yields no progress values at all, so the caller's dictionary stays
            // unchanged.
            if (paths == null)
                yield break;

            foreach (string path in paths)
                foreach (double d in UISetDataVisitor.VisitRoot(path, (p) => LoadUISetResourcesDirectoryBackground(p, dict)))
                    yield return d;
        }

        /// <summary>
        /// Loads UISet resources from a specified directory.
        /// </summary>
        /// <param name="path">The path to the directory containing UISet resources.</param>
        /// <param name="dict">The resource dictionary to populate with UISet resources.</param>
        private static IEnumerable<double> LoadUISetResourcesDirectoryBackground(string path, ResourceDictionary dict)
        {
            double total = 1d;
            double i = 0;
            // An initial 0 is reported before any file I/O, so the caller sees activity even if
            // the directory listing is slow.
            yield return i;

            string[] files = Directory.GetFiles(path, "*.xaml", SearchOption.TopDirectoryOnly);
            foreach (string f in files)
            {
                // Each resource is keyed by its lower-cased file name only. A later file with the
                // same name, in this folder or in another folder passed in, overwrites the earlier
                // entry through the indexer assignment.
                string key = PathIO.GetFileName(f).ToLower();
                using (FileStream fs = new FileStream(f, FileMode.Open))
                {
                    dict[key] = System.Windows.Markup.XamlReader.Load(fs);
                    // Progress is the number of files loaded so far divided by the file count.
                    // With 4 files it yields 0.25, 0.5, 0.75 and 1.0 after the initial 0. A folder
                    // with no .xaml files yields only the initial 0.
                    i = total / files.Length;
                    yield return i;
                }
                // The counter is advanced after the yield, so the value reported for the first
                // file is 1/n and not 0.
                total++;
            }
        }

        /// <summary>
        /// Loads a UISet from the root directory.
        /// </summary>
        internal IEnumerable<double> LoadUISetFromRootBackground(string path)
        {
            foreach (double d in UISetDataVisitor.VisitRoot(path, this.LoadUISetDirectoryBackground))
                yield return d;
        }

        /// <summary>
        /// Finds the valid subdirectories of a given directory.
        /// </summary>
        /// <param name="path">The path to the directory to search for subdirectories.</param>
        private static IEnumerable<string> GetValidDirectories(string path)
        {
            foreach (string d in Directory.GetDirectories(path))
            {
                string name = PathIO.GetFileName(d).ToLower();
                // Directories whose names start with a dot are skipped.
                if (name.StartsWith("."))
                    continue;

                // A folder named "default", in any case, is never returned by this enumeration.
                if (name == "default")
                    continue;

                yield return d;
            }
        }

        /// <summary>
        /// Loads a UISet from the root of a directory filled with UISets.
        /// </summary>
        /// <param name="path">The title to the directory containing UISet subdirectories.</param>
        public void LoadUISetFromRoot(string path)
        {
            // The enumeration is drained only to force every loading step to run now.
            foreach (double d in LoadUISetFromRootBackground(path))
                ;
        }

        /// <summary>
        /// Loads a UISet into the view's collections, recursively synchronous.
        /// </summary>
        /// <param name="pathUISet">The path to the set directory.</param>
        /// <returns>An enumerable structure that allows for temporal pausing.</returns>
        private IEnumerable<double> LoadUISetDirectoryBackground(string pathUISet)
        {
            string pathXML = PathIO.Combine(pathUISet, "UISet.xml");
            
            // If it doesn't have a UISet configuration file describing how to populate the UI, move on.
            if (!File.Exists(pathXML))
            {
                // A folder without UISet.xml reports almost-complete progress and contributes
                // nothing to the collections.
                yield return 0.99;
                yield break;
            }

            // Load the document for our uiset.
            XDocument xmlDoc = XDocument.Load(pathXML);
            XNamespace ui = "http://quaneren.com/uiset";

            // Compute our Amounts
            double incrementTotal = 1;
            double increment = 0;

            // (After we've loaded UISet resources, we want to spend ~ 10% of our time counting button thingies.)
            incrementTotal = 0.1;
            // Half of the 10% counting share is reported before the descendant count runs, and the
            // full 0.1 after it.
            increment = incrementTotal / 2;
            yield return increment;

            // This count of item, button, separator and "*box" elements anywhere in the document
            // is the denominator for all later progress values. It is an estimate, so Progress
            // clamps its result to 1.
            int count = xmlDoc.Root.Descendants().Count(e => e.Name.LocalName == "item" || e.Name.LocalName == "button" || e.Name.LocalName == "separator" || e.Name.LocalName.EndsWith("box"));
            increment = incrementTotal;
            yield return increment;

            // Get our toolbar icon size.
            XAttribute attr = xmlDoc.Root.Attribute("ToolbarIconSize");
            int width;
            // A missing, non-numeric, zero or negative ToolbarIconSize falls back to 24.
            if (attr == null || !int.TryParse(attr.Value, out width) || width < 1)
                width = 24;

            // Populate our toolbars.
            IEnumerable<XElement> toolbarElements = xmlDoc.Root.Elements(ui + "toolbar").Select(t => t);
            int locCount = 0;
            foreach (XElement toolbarElement in toolbarElements)
            {
                // Create our list.
                List<UIElement> toolbarControls = new List<UIElement>();

                foreach (UIElement ele in GetButtons(ui, pathUISet, toolbarElement, width))
                {
                    toolbarControls.Add(ele);
                    // Progress maps the running element index into the band after the 0.1 counting
                    // share. Here the scale factor is 1 - (0.1 + 0.1) = 0.8 and the offset is 0.1.
                    // With count 50 and locCount 10, it gives (1 + 10) / 50 * 0.8 + 0.1 = 0.276.
                    increment = this.Progress(1, locCount++, count, 1 - (incrementTotal + 0.1), incrementTotal);
                    yield return increment;
                }

                // Create an expander for this content, and add that to our side panel.
                Expander expander = new Expander()
                {
                    Header = new TextBlock() { Text = toolbarElement.Attribute("name").Value },
                    IsExpanded = true,
                    Content = CreateWrapPanel(toolbarControls)
                };
                _sidePanel.Add(expander);
                // The wrap panel's children are registered with the search helper under this
                // expander. These are the same elements ToggleCommand later reaches through
                // SearchableElements.
                _searchHelper.AddContainer(expander, (expander.Content as Panel).Children.Cast<UIElement>().Select(ele => ele));
                // The toolbar itself also counts as one step, so progress keeps advancing for
                // toolbars that have no buttons.
                locCount++;
            }

            // Populate from the background.
            attr = xmlDoc.Root.Attribute("MenuIconSize");
            int menuIconSize;
            // A missing, non-numeric, zero or negative MenuIconSize falls back to 16.
            if (attr == null || !int.TryParse(attr.Value, out menuIconSize) || menuIconSize < 1)
                menuIconSize = 16;

            List<MenuItem> menuItems = new List<MenuItem>();
            // Single() requires exactly one menu element in the root. A layout with none, or with
            // more than one, throws here.
            foreach (double d in GetMenuItemsBackground(ui, pathUISet, menuIconSize, xmlDoc.Root.Elements(ui + "menu").Single(), menuItems))
            {
                // GetMenuItemsBackground yields 1 per top-level item and per direct child, so d =
                // 1 moves progress one full step beyond locCount.
                increment = Progress(d, locCount++, count, 1 - (incrementTotal + 0.1), incrementTotal);
                yield return increment;
            }
            // Menu items are published only after the whole menu enumeration has finished. A load
            // abandoned partway leaves _menuItems without a partial menu.
            _menuItems.AddRange(menuItems);

            // Now build our attributes elements, if we have them.
            int attributeWidth = Math.Max(width / 2, 16);
            if (_attributes == null)
                _attributes = new List<UIElement>();

            // Select is deferred, so GetButtons for each attributes element runs only as the loop
            // below enumerates it.
            IEnumerable<IEnumerable<UIElement>> attrs =
              xmlDoc.Root.Elements(ui + "attributes").Select(a => GetButtons(ui, pathUISet, a, attributeWidth));

            foreach (IEnumerable<UIElement> ele in attrs)
            {
                // Here the scale factor is 1 - (0.1 - 0.1) = 1 rather than 0.8. The Math.Min clamp
                // in Progress keeps the result at or below 1.
                increment = Progress(1, locCount++, count, 1 - (incrementTotal - 0.1), incrementTotal);
                yield return increment;
                _attributes.AddRange(ele);
            }

            // If we don't have any attributes from this layer, just null it out.
            if (_attributes.Count == 0)
                _attributes = null;

            // All done with that.
            increment = .9;
            yield return increment;

            // Finally, do our tooltray.
            XElement toolTray = xmlDoc.Root.Elements(ui + "tooltray").FirstOrDefault();
            // Only tray toolbars that produced at least one item are added, so an empty or fully
            // unresolved toolbar leaves no blank ToolBar.
            if (toolTray != null && _toolBarTray != null)
            {
                foreach (XElement toolbar in toolTray.Elements(ui + "toolbar"))
                {
                    ToolBar tb = new ToolBar();
                    // Passing true inserts separators between panels, because tray toolbars show
                    // all panels in one row.
                    foreach (UIElement ele in GetButtons(ui, pathUISet, toolbar, width, true))
                        tb.Items.Add(ele);
                    if (tb.Items.Count > 0)
                        _toolBarTray.Add(tb);
                }
            }

            // That's it!
            increment = 1d;
            yield return increment;
        }

        /// <summary>
        /// Determines how progress occurs.
        /// </summary>
        /// <param name="d">The incremental amount of completion in one section.</param>
        /// <param name="i">The current section (counting up)</param>
        /// <param name="total">The total sections.</param>
        /// <param name="localFactor">A multiplier on the increments.</param>
        /// <param name="loadFactor">An increment step to account for the loading of images.</param>
        double Progress(double d, int i, int total, double localFactor, double loadFactor)
        {
            // The result is (d + i) / total * localFactor + loadFactor, capped at 1. If total is
            // 0, the division gives infinity or NaN for double. Math.Min then returns 1 for
            // infinity and NaN for NaN.
            return Math.Min((d + i) / (double)total * localFactor + loadFactor, 1d);
        }


        /// <summary>
        /// Obtains the UI attribute elements (preview code should go here),
        /// wrapped in a toolbar.
        /// </summary>
        public IEnumerable<UIElement> AttributesElements
        {
            get
            {
                // An empty list is reported as null, so callers only need to test for null.
                if (_attributes != null && _attributes.Count == 0)
                    return null;

                return _attributes;
            }
        }
        
        /// <summary>
        /// This counter keeps generated menu names unique across every loaded set. It is reset only
        /// by Clear().
        /// </summary>
        int _iMenu = 0;
        /// <summary>
        /// Names an item in the menu, removing whitespace and punctuation.
        /// </summary>
        private string NameString(string str)
        {
            StringBuilder sb = new StringBuilder();
            // The underscore separates the counter from the cleaned text. "New Document" as the
            // 3rd item becomes "Menu3_NewDocument". Only letters and digits survive, so the result
            // stays a valid element Name.
            sb.Append("_");
            foreach (char c in str)
                if (Char.IsLetterOrDigit(c))
                    sb.Append(c);
            return sb.ToString();
        }

        /// <summary>
        /// Creates a set of menu items to be added to the master menu.
        /// </summary>
        /// <param name="ui">The UISet namespace</param>
        /// <param name="pathUISet">The path to the UISet being loaded.</param>
        /// <param name="width">The width of the Icons to display in the menu.</param>
        /// <param name="x">The XML linq element containing our first menu element (this one will not be created in the output list).</param>
        private IEnumerable<MenuItem> GetMenuItems(XNamespace ui, string pathUISet, int width, XElement x)
        {   
            List<MenuItem> menuItems = new List<MenuItem>();

            foreach (XElement i in x.Elements(ui + "item"))
            {
                // The counter is shared with GetMenuItemsBackground, so nested and top-level items
                // never reuse a number.
                _iMenu++;
                MenuItem item = new MenuItem()
                {
                    Name = "Menu" + _iMenu.ToString() + NameString(i.Attribute("name").Value),
                    Icon = GetImage(i, pathUISet, width),
                    Header = new TextBlock() { Text = i.Attribute("name").Value, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalAlignment = System.Windows.VerticalAlignment.Center },
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center
                };

                // Recursion builds the submenu first. An item with children gets them as
                // ItemsSource and no command. Only leaf items get AssignCommand, and a leaf that
                // cannot resolve a command is disabled.
                List<MenuItem> itemItems = new List<MenuItem>(GetMenuItems(ui, pathUISet, width, i));
                if (itemItems != null && itemItems.Count() > 0)
                    item.ItemsSource = itemItems;
                else
                    AssignCommand(item, i);

                menuItems.Add(item);
            }

            return menuItems;
        }

        /// <summary>
        /// Creates the set of menu items from the background.
        /// </summary>
        /// <param name="ui">Namespace.</param>
        /// <param name="pathUISet">Path to getting the UISet.</param>
        /// <param name="width">Width of images.</param>
        /// <param name="x">XML Element.</param>
        /// <param name="menuItems">Output list of items.</param>
        /// <returns>An enumerable structure that will run in the background.</returns>
        private IEnumerable<double> GetMenuItemsBackground(XNamespace ui, string pathUISet, int width, XElement x, ICollection<MenuItem> menuItems)
        {
            foreach (XElement i in x.Elements(ui + "item"))
            {
                _iMenu++;
                double amt = 1;
                // The yield comes before the item is built, so progress moves even when building
                // the item is slow.
                yield return amt;
                MenuItem item = new MenuItem()
                {
                    Name = "Menu" + _iMenu.ToString() + NameString(i.Attribute("name").Value),
                    Icon = GetImage(i, pathUISet, width),
                    Header = new TextBlock() { Text = i.Attribute("name").Value, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalAlignment = System.Windows.VerticalAlignment.Center },
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center
                };

                List<MenuItem> itemItems = new List<MenuItem>();
                // Deeper levels are built synchronously by GetMenuItems. Only the top level and
                // its direct children produce progress steps.
                foreach (MenuItem subItem in GetMenuItems(ui, pathUISet, width, i))
                {
                    itemItems.Add(subItem);
                    amt = 1;
                    yield return amt;
                }

                if (itemItems != null && itemItems.Count() > 0)
                    item.ItemsSource = itemItems;
                else
                    AssignCommand(item, i);

                menuItems.Add(item);

            }
        }

        /// <summary>
        /// Creates a WrapPanel initialized with children.
        /// </summary>
        /// <param name="children">The set of children.</param>
        private WrapPanel CreateWrapPanel(IEnumerable<UIElement> children)
        {
            WrapPanel wp = new WrapPanel();

            foreach (UIElement child in children)
                wp.Children.Add(child);

            return wp;
        }

        /// <summary>
        /// Extracts an image associated to an element.
        /// </summary>
        /// <param name="x">An XML linq element containing the image URI reference.</param>
        /// <param name="path">A base path to find the image.</param>
        private UIElement GetImage(XElement x, string path, int width)
        {            
            // Find the path to our XAML resource.
            string p = null;
            XAttribute attr = x.Attribute("img");
            if (attr != null)
                p = PathIO.Combine(path, attr.Value).ToLower();

            if (!string.IsNullOrEmpty(p) && File.Exists(p))
            {
                object src = null;
                // Loaded image sources are cached per set by path. Clear() empties the cache
                // together with the other collections.
                if (_images.Contains(p))
                    src = _images[p];
                else
                {
                    string ext = PathIO.GetExtension(p);
                    switch (ext)
                    {
                        case ".xaml":
                            using (FileStream fStream = new FileStream(p, FileMode.Open))
                            {
                                UIElement dep = System.Windows.Markup.XamlReader.Load(fStream) as UIElement;
                                // Attempt to obtain a DrawingImage from a Viewbox->Shape/Path->DrawingBrush
                                if (dep is Viewbox)
                                {
                                    Viewbox vb = dep as Viewbox;
                                    if (vb.Child is Shape)
                                    {
                                        Shape sh = vb.Child as Shape;
                                        if (sh.Fill is DrawingBrush)
                                            src = new DrawingImage((sh.Fill as DrawingBrush).Drawing);
                                    }
                                }

                                // Attempt to get the drawing of the dependecy object.
                                if (src == null)
                                    src = new DrawingImage(VisualTreeHelper.GetDrawing(dep as Visual));

                                // If that didn't work, construct a Viewbox-hosted item
                                if (src == null || src is DrawingImage && (src as DrawingImage).Drawing == null)
                                {
                                    Viewbox vb = dep as Viewbox;
                                    if (vb == null)
                                        vb = new Viewbox() { Child = dep };
                                    vb.Width = width;
                                    vb.Height = width;
                                    return vb;
                                }
                            }
                            break;
                        default:
                            // Any extension other than .xaml is handed to BitmapImage, which needs
                            // a format WPF can decode.
                            src = new System.Windows.Media.Imaging.BitmapImage(new Uri(p));
                            break;
                    }
                    if (src != null)
                        _images.Add(p, src);
                }

                // Only ImageSource values produce an Image. A missing attribute or a missing file
                // returns null, and callers substitute their own placeholder.
                if (src is ImageSource)
                {
                    ImageSource imgSrc = src as ImageSource;
                    // Icons keep their aspect ratio inside a width-sized square.
                    Size s = GetConstrainedWidth(imgSrc.Width, imgSrc.Height, width);
                    return new System.Windows.Controls.Image() { Width = s.Width, Height = s.Height, Source = src as ImageSource };
                }
            }

            return null;
        }

        /// <summary>
        /// Constrains an image while preserving its aspect ratio.
        /// </summary>
        /// <param name="pixelWidth">The pixel width of the source image.</param>
        /// <param name="pixelHeight">The pixel height of the source image.</param>
        /// <param name="width">The width to convert to.</param>
        private Size GetConstrainedWidth(double pixelWidth, double pixelHeight, double width)
        {
            double w, h;

            w = width;
            h = width;
            // The longer side is set to width and the other side is scaled. A 48×24 source at
            // width 24 becomes 24×12. A 24×48 source becomes 12×24. A square source becomes 24×24.
            if (pixelWidth > pixelHeight)
                h = pixelHeight * (width/pixelWidth);
            else if (pixelWidth < pixelHeight)
                w = pixelWidth * (width/pixelHeight);

            return new Size(w, h);
        }

        /// <summary>
        /// Obtains a button collection representing the XML set of tags.
        /// </summary>
        /// <param name="ui">The default XML namespace.</param>
        /// <param name="t">The toolbar tag to run through.</param>
        /// <returns>An enumerable list of buttons representing a toolbar.</returns>
        private IEnumerable<UIElement> GetButtons(XNamespace ui, string path, XElement t, int width)
        {
            return GetButtons(ui, path, t, width, false);
        }
        
        /// <summary>
        /// Obtains a button collection representing the XML set of tags.
        /// </summary>
        /// <param name="ui">The default XML namespace.</param>
        /// <param name="t">The toolbar tag to run through.</param>
        /// <param name="makeToolBarButtons">Denotes that we should attempt to make isolated toolbar button items.</param>
        /// <returns>An enumerable list of buttons representing a toolbar.</returns>
        private IEnumerable<UIElement> GetButtons(XNamespace ui, string path, XElement t, int width, bool makeToolBarButtons)
        {
            XElement linkElement;
            // A toolbar with an "l" attribute has no buttons of its own. It stands in for the root
            // toolbar of that name and reuses its contents.
            XAttribute aLink = t.Attribute("l");
            if (aLink != null)
            {
                // If we've got something fishy with our link stack, let's abort now.
                if (_linkStack.Contains(aLink.Value))
                    yield break;

                // First() throws if no root toolbar carries the linked name. The name comparison
                // is case-sensitive.
                linkElement = t.Document.Root.Elements(ui + "toolbar").Where(e => e.Attribute("name") != null && e.Attribute("name").Value == aLink.Value).First();
                if (linkElement != null)
                {
                    // The name stays on the stack only while the linked toolbar is being
                    // enumerated. That is what detects A → B → A chains, while letting two
                    // separate toolbars link to the same target.
                    _linkStack.Push(aLink.Value);
                    foreach (UIElement ect in GetButtons(ui, path, linkElement, width, makeToolBarButtons))
                        yield return ect;
                    // The Pop runs only if the caller finishes enumerating. Clear() empties the
                    // stack in any case.
                    _linkStack.Pop();
                }
                yield break;
            }

            bool firstSetOfPanels = true;
            foreach (XElement i in t.Elements(ui + "panel"))
            {
                // Separators are emitted only before the second and later panels, and only in tray
                // mode.
                if (!firstSetOfPanels && makeToolBarButtons)
                    yield return new System.Windows.Controls.Separator();

                foreach (XElement u in i.Elements())
                {
                    // Elements in other XML namespaces are skipped, so layouts can carry foreign
                    // annotations.
                    if (u.Name.Namespace != ui)
                        continue;
                    
                    // Acquire an image
                    object obj = GetImage(u, path, width);
                    if (obj == null)
                        obj = new Rectangle() { Width = width, Height = width, Fill = System.Windows.Media.Brushes.Transparent };

                    // eleFinal is the labelled wrapper that gets placed in the UI. ele is the
                    // control that receives the command and keywords.
                    UIElement ele = null, eleFinal = null;

                    // Attempt to convert our widget
                    switch (u.Name.LocalName)
                    {
                        case "button":
                            ele = new ToolButton() { ToolTip = CreateToolTip(u, path), Content = obj };
                            break;
                        case "dropdown":
                            ele = new ToolButton() { ToolTip = CreateToolTip(u, path), Content = obj };
                            break;
                        case "textbox":
                            TextBox tb = new System.Windows.Controls.TextBox()
                            {
                                Width = GetWidth(u) ?? double.NaN
                            };
                            tb.ToolTip = CreateToolTip(u, path);
                            ele = tb;
                            eleFinal = WrapWithLabel(u, ele);
                            break;
                        case "combobox":
                            ComboBox cb = new System.Windows.Controls.ComboBox()
                            {
                                Width = GetWidth(u) ?? double.NaN
                            };
                            cb.ToolTip = CreateToolTip(u, path);
                            ele = cb;
                            eleFinal = WrapWithLabel(u, ele);
                            break;
                    } // u.Name.LocalName

                    if (ele != null)
                    {
                        // Check / Assign our command.
                        AssignCommand(ele, u);

                        // Assign keywords.
                        AssignKeywords(ele, i.Parent);
                        AssignKeywords(ele, i);
                        AssignKeywords(ele, u);


                        if (eleFinal != null)
                        {
                            yield return eleFinal;
                        }
                        else
                            yield return ele;

                    } // If we found something in our XAMl
                } // foreach(XElement u in i.Elements())

                // When we start another stack panel, let's make sure to
                // add a toolbar separator.
                firstSetOfPanels = false;
            } // foreach(XElement i in t.Elements(ui + "panel"))
        }

        /// <summary>
        /// Produces a system to wrap a string property "name" with a text block and control.
        /// </summary>
        /// <param name="i">The parent element that might have a name element to wrap.</param>
        /// <param name="ele">The editable element to wrap.</param>
        /// <returns>A stack panel that has the label <paramref name="ele"/> set to.</returns>
        private UIElement WrapWithLabel(XElement i, UIElement ele)
        {
            // The title attribute takes precedence over name as the label text. With neither, or
            // with an empty value, the control is returned unwrapped.
            string name = GetTitle(i) ?? GetName(i);
            if (!string.IsNullOrEmpty(name))
            {
                return new StackPanel()
                {
                    Children = { new TextBlock(new System.Windows.Documents.Run(name)), ele }
                };
            }
            else
                return ele;
                
        }

        /// <summary>
        /// Attempts to parse a width tag from the element.
        /// </summary>
        /// <param name="i">The XML element</param>
        private double? GetWidth(XElement i)
        {
            XAttribute width = i.Attribute("width");
            if (width != null)
            {
                double result;
                // Only positive parsed values count. Zero, negatives and unparsable text all mean
                // no width was given. Parsing uses the current culture.
                if (double.TryParse(width.Value, out result) && result > 0)
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Attempts to parse an XML element's title attribute.
        /// </summary>
        /// <param name="i">The XML element of containing a title</param>
        /// <returns>The value of the attribute or a null</returns>
        private string GetTitle(XElement i)
        {
            XAttribute attr = i.Attribute("title");
            if (attr != null)
                return attr.Value;
            return null;
        }

        /// <summary>
        /// Attempts to parse an XML element's name attribute.
        /// </summary>
        /// <param name="i">The XML element containing a name element.</param>
        /// <returns>The value of the attribute or null.</returns>
        private string GetName(XElement i)
        {
            XAttribute attr = i.Attribute("name");
            if (attr != null)
                return attr.Value;
            return null;
        }

        /// <summary>
        /// Assigns command actions as our actions to this UIElement, if it's a commander.
        /// </summary>
        /// <param name="ele">The element to assign.</param>
        /// <param name="x">The XElement to look for a command name within.</param>
        private void AssignCommand(UIElement ele, XElement x)
        {
            string cmd = null;
            string name = null;

            XAttribute cmdAttr = x.Attribute("name");
            if (cmdAttr != null)
                name = cmdAttr.Value;

            // An explicit "command" attribute wins over a name derived from the "name" attribute.
            cmdAttr = x.Attribute("command");

            if (cmdAttr != null)
                cmd = cmdAttr.Value;
            else if (name != null)
                cmd = GetCommandFromName(name); 

            if (!string.IsNullOrEmpty(cmd))
            {

                // Elements whose name contains "(preset)" are recorded as presets before the
                // lookup. They are kept even if no command is found and the element ends up
                // disabled.
                if (!string.IsNullOrEmpty(name) && name.Contains("(preset)"))
                    _commandPresets.Add(new CommandPreset(name, ele));

                // CommandCollection must be set before loading, because this dereferences it for
                // every element that has a command name.
                ICommand iCommand = _commandCollection.FindCommand(cmd);
                if (iCommand != null)
                {
                    cmdAttr = x.Attribute("shortcut");
                    if (cmdAttr != null)
                    {
                        // A "shortcut" attribute is registered with the command collection only
                        // when the command was found.
                        _commandCollection.AddCommandShortcuts(iCommand, cmdAttr.Value);
                    }

                    if (ele is ButtonBase)
                    {
                        (ele as ButtonBase).InputBindings.Add(new MouseBinding(iCommand, new MouseGesture(MouseAction.RightClick)) { CommandParameter = RightClickParameter });
                        (ele as ButtonBase).Command = iCommand;
                        (ele as ButtonBase).CommandParameter = ele;
                    }
                    else if (ele is MenuItem)
                    {
                        (ele as MenuItem).Command = iCommand;
                        (ele as MenuItem).CommandParameter = ele;
                    }
                    return;
                }
            }

            // If we didn't find a proper comamnd, just disable it.
            ele.IsEnabled = false;
        }

        /// <summary>
        /// Handlers can tell a right click apart by comparing against this single static instance.
        /// </summary>
        static string _rcObj = "right-click";

        /// <summary>
        /// Gets a static object representing the right-click button data. (So that we know we that mouse button
        /// was what activated the command).
        /// </summary>
        public static object RightClickParameter
        {
            get { return _rcObj; }
        }

        /// <summary>
        /// Obtains the command name for this item via its string name.  (e.g. "New Document" => "NewDocument")
        /// </summary>
        /// <param name="name">The string name set to the button.</param>
        private string GetCommandFromName(string name)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in name)
                if (char.IsLetterOrDigit(c))
                    sb.Append(c);
            return sb.ToString();
        }

        /// <summary>
        /// Generates a tool tip for this item.
        /// </summary>
        /// <param name="i">An XML element with a "name" field and an unspecified "description" field.</param>
        /// <param name="path">The path to these controls (to allow for resolution of image elements).</param>
        private DependencyObject CreateToolTip(XElement i, string path)
        {
            string name = "";
            XAttribute attr = i.Attribute("name");
            if (attr != null)
                name = attr.Value;
            // The description is the element's full text content, including text inside any child
            // elements.
            string desc = i.Value;

            Expander e = new Expander();
            e.IsExpanded = true;
            e.Header = name;
            // Tooltips are capped at 200 wide, and the description wraps within that width.
            e.MaxWidth = 200;

            // Tooltip previews load the element's image at 96 px. Larger sizes have their own
            // cache entries only if the file path differs, because the cache is keyed by path
            // alone.
            UIElement ele = GetImage(i, path, 96);
            
            StackPanel sp = new StackPanel();
            if (ele != null)
                sp.Children.Add(ele);
            sp.Children.Add(new TextBlock() { Text = desc, TextWrapping = TextWrapping.Wrap });
            e.Content = sp;

            return e;
        }

        /// <summary>
        /// Assigns keywords to the search helper.
        /// </summary>
        /// <param name="ele">The element on which to assign them.</param>
        /// <param name="i">The XML element from which to extract the keywords.</param>
        private void AssignKeywords(UIElement ele, XElement i)
        {
            List<string> keys = new List<string>();
            XAttribute attr = i.Attribute("keyword");
            if (attr != null)
                SearchHelper.GetKeywords(keys, attr.Value);

            attr = i.Attribute("name");
            if (attr != null)
                SearchHelper.GetKeywords(keys, attr.Value);

            _searchHelper.AssignKeywords(ele, keys);
        }

        /// <summary>
        /// Toggles the active state of all options marked with this command.
        /// </summary>
        /// <param name="iCommand">The new command to toggle on.</param>
        /// <param name="commandSet">
        /// The set of commands that belong to a toggle group.  Any items in this
        /// group NOT active will be toggled off.
        /// </param>
        public void ToggleCommand(ICommand iCommand, ICollection<ICommand> commandSet)
        {
            // Iterate through all commands that are available tool bar buttons AND menu items (which exist within the search helper, or if they are a menu item)
            foreach (UIElement ele in _searchHelper.SearchableElements.Union(GetLeafs(_menuItems)))
            {
                // Elements that are not ICommandSource, such as labelled StackPanels, are ignored.
                ICommandSource cmd = ele as ICommandSource;
                
                // Filter out all non-command sources.
                if (cmd == null)
                    continue;

                // Check if the command has a non-null intersection with
                // the command we care about, and set those to on.
                if (cmd.Command == iCommand)
                {
                    Toggle(ele, true);
                }

                // All other commands need to be toggle off IF they exist in the command set.
                else if(commandSet.Contains(cmd.Command))
                    Toggle(ele, false);
            }
        }

        /// <summary>
        /// Obtains all leaf elements in a given menu.
        /// </summary>
        /// <param name="menu">The menu to descend through.</param>
        /// <returns>Each element that does not have child elements.</returns>
        private IEnumerable<UIElement> GetLeafs(IEnumerable<MenuItem> menu)
        {
            // Baseline case
            if (menu.Count() == 0)
                yield break;

            // Descend the menus
            foreach(MenuItem mi in menu)
                foreach (MenuItem m in GetLeafs(mi))
                    yield return m;
        }

        /// <summary>
        /// Obtains all leaf elements below a given menu item.
        /// </summary>
        private IEnumerable<UIElement> GetLeafs(MenuItem menu)
        {
            // Trivial case, this is a leaf node.
            if (menu.Items.Count == 0)
                yield return menu;
            else foreach(MenuItem mi in (System.Collections.IEnumerable)menu.Items)
                    foreach (MenuItem mi2 in GetLeafs(mi))
                        yield return mi2;
        }

        /// <summary>
        /// Toggles the state of the UIElement.
        /// </summary>
        /// <param name="ele">The UIElement that implements ICommandSource that we wish to toggle.</param>
        /// <param name="on">True to toggle it on, false to toggle it off.</param>
        private void Toggle(UIElement ele, bool on)
        {
            // SetValue stores IsChecked on any element, even one that is not a ToggleButton. It
            // affects only elements whose styles or templates read that property.
            ele.SetValue(ToggleButton.IsCheckedProperty, on);
        }

        /// <summary>
        /// Finds the preset object bound to this UIElement.
        /// </summary>
        /// <param name="ele">The top level element of a command set.</param>
        /// <returns>Either a command preset or a null</returns>
        public CommandPreset FindPreset(UIElement ele)
        {
            // The first preset whose owner is this exact element is returned, by reference
            // comparison.
            foreach(CommandPreset p in _commandPresets)
            {
                if(p.Owner == ele)
                    return p;
            }
            return null;
        }

        /// <summary>
        /// Updates all presets with a certain name to the specified radian value, automatically noting current units.
        /// </summary>
        /// <param name="name">The name portion to use</param>
        /// <param name="value">The value in radians to format to the proper value</param>
        public void UpdatePresetFromRadians(string name, double value)
        {
            // Degrees are shown as "(45°)". Every other angle unit is shown as a space followed by
            // the enum name. DoubleValue keeps the raw radian value, not the converted one.
            string toStr = string.Format("({0}{1})", Mathematics.Units.Current.FromRadians(value), Mathematics.Units.Current.AngleUnits == Mathematics.AngleUnits.Degrees ? "°" : " " + Mathematics.Units.Current.AngleUnits.ToString());
            foreach (CommandPreset p in _commandPresets)
                if (p.Match(name))
                {
                    p.SetPreset(toStr);
                    p.DoubleValue = value;
                }
        }

        /// <summary>
        /// Updates all presets with a certain name to the specified inch value, automatically noting current units.
        /// </summary>
        public void UpdatePresetFromInches(string name, double value)
        {
            // The label is in the current length units, while DoubleValue keeps the original inch
            // value. A later unit change needs another update to refresh the text.
            string distStr = string.Format("({0} {1})", Mathematics.Units.Current.FromInches(value), Mathematics.Units.Current.LengthUnits.ToString());
            foreach (CommandPreset p in _commandPresets)
                if (p.Match(name))
                {
                    p.SetPreset(distStr);
                    p.DoubleValue = value;
                }
        }

        /// <summary>
        /// Updates all presets with a certain name to the specified vector of inch values, automatically noting current units.
        /// </summary>
        public void UpdatePresetFromInches(string name, Point2d value)
        {
            // Both coordinates are converted with the same length units, for example "(1,2 in)" if
            // the unit's name prints as "in".
            string distStr = string.Format("({0},{1} {2})",
                Mathematics.Units.Current.FromInches(value.X),
                Mathematics.Units.Current.FromInches(value.Y),
                Mathematics.Units.Current.LengthUnits.ToString());
            foreach (CommandPreset p in _commandPresets)
                if (p.Match(name))
                {
                    p.SetPreset(distStr);
                    p.VectorValue = value;
                }
        }

        /// <summary>
        /// Updates all presets that match the given name with the supplied value.
        /// </summary>
        public void UpdatePreset(string name, string value)
        {
            // The raw string is set as given, and the stored numeric values are left unchanged.
            foreach (CommandPreset p in _commandPresets)
                if (p.Match(name))
                    p.SetPreset(value);
        }

        /// <summary>
        /// Updates other user controls in the main window.
        /// </summary>
        /// <param name="ToolBarTray">The toolbar tray to set to this UISet's toolbar tray control itens.</param>
        /// <param name="StackBars">A panel stack sidebar to add the UISet's side panel expanders to.</param>
        /// <param name="Menu">A main window menu the UISet's menu items should be loaded into.</param>
        public void UpdateSetControls(ToolBarTray ToolBarTray, Panel StackBars, System.Windows.Controls.Menu Menu, ToolBin ToolBin)
        {
            if (ToolBarTray != null)
            {
                // Each target is emptied before it is refilled, so calling this again shows only
                // this set's content. A null target is left untouched.
                ToolBarTray.ToolBars.Clear();

                foreach (ToolBar t in _toolBarTray)
                    ToolBarTray.ToolBars.Add(t);
            }

            if (StackBars != null)
            {
                StackBars.Children.Clear();

                foreach (UIElement ex in SidePanel)
                    StackBars.Children.Add(ex);
            }

            if (Menu != null)
            {
                Menu.Items.Clear();
                
                foreach (MenuItem mi in MenuItems)
                    Menu.Items.Add(mi);
            }

            // The tool bin gets a reference to this set, not a copy of its collections.
            if (ToolBin != null)
                ToolBin.UISet = this;
        }

        /// <summary>
        /// A stack used to prevent a link loop (an XML element pointing to itself).
        /// </summary>
        System.Collections.Generic.Stack<string> _linkStack = new Stack<string>();
    }
}
