/*
 * Holds a chain of selections in which each one fills the list below it and picks that list's
 * first item. Choosing a log loads it and selects its first order, which selects its first product
 * and then that product's first material. The material selection looks up the destination and file
 * in the log, loads the written project and hands it to every destination product. Calendar dates
 * only filter the list of logs and leave the current selection as it is.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Presentation.Core.Data;
using Workflow.Composition;
using Workflow.Data.Orders;
using Workflow.Orders.DateSelector;
using Workflow.Utilities;

namespace Workflow.Orders.History
{
	/// <summary>
	/// The history tab: the order logs written when files were packaged, the orders, products and
	/// materials they record, and the destination file each material went into.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public class History : ObservableObject, IMonthCalendarSelection
	{
		private readonly IToolCollectionSource _toolCollectionSource;
		/// <summary>
		/// Every .orders file under the order logging folder, subfolders included; replaced as a
		/// whole by GetFiles.
		/// </summary>
		private List<FileInfo> _allFiles = new List<FileInfo>();
		/// <summary>
		/// Kept without a time part so they can be compared with LastWriteTime.Date.
		/// </summary>
		private List<DateTime> _selectedDates = new List<DateTime>();
		private FileInfo _selectedFile;
		private OrderLog _orderLog;
		private Data.Orders.Order _selectedOrder;
		private OrderProduct _selectedProduct;
		private OrderProductMaterial _selectedMaterial;
		private DestinationAndFile _destinationAndFile;

		public History(IToolCollectionSource toolCollectionSource)
		{
			_toolCollectionSource = toolCollectionSource;
			GetFiles();
		}

		/// <summary>
		/// The logs written on the selected dates, newest first; all logs when no date is selected.
		/// </summary>
		public IEnumerable<FileInfo> Files => _allFiles
			.Where(f => !_selectedDates.Any() || _selectedDates.Contains(f.LastWriteTime.Date))
			.OrderByDescending(f => f.LastWriteTime)
			.ToList();

		public FileInfo SelectedFile
		{
			get => _selectedFile;
			set
			{
				// Set returns false for the same value, so picking the current file again does not
				// reload the log; the setters below have no such check and always refresh what
				// lies beneath them.
				if (!Set(() => SelectedFile, ref _selectedFile, value))
					return;

				// A null file clears the log, so Orders is empty and the chain sets the order,
				// product and material to null.
				_orderLog = value == null ? null : OrderLog.Load(value.FullName);
				// Raised before the first order is picked, so bindings see the new list before its
				// selection.
				RaisePropertyChanged(() => Orders);
				SelectedOrder = Orders.FirstOrDefault();
			}
		}

		public IEnumerable<Data.Orders.Order> Orders => _orderLog?.GetOrders() ?? new List<Data.Orders.Order>();

		public Data.Orders.Order SelectedOrder
		{
			get => _selectedOrder;
			set
			{
				Set(() => SelectedOrder, ref _selectedOrder, value);
				RaisePropertyChanged(() => Products);
				SelectedProduct = Products.FirstOrDefault();
			}
		}

		public IEnumerable<OrderProduct> Products => _selectedOrder?.Products ?? new List<OrderProduct>();

		public OrderProduct SelectedProduct
		{
			get => _selectedProduct;
			set
			{
				Set(() => SelectedProduct, ref _selectedProduct, value);
				RaisePropertyChanged(() => Materials);
				SelectedMaterial = Materials.FirstOrDefault();
			}
		}

		public IEnumerable<OrderProductMaterial> Materials => _selectedProduct?.Materials ?? new List<OrderProductMaterial>();

		public OrderProductMaterial SelectedMaterial
		{
			get => _selectedMaterial;
			set
			{
				Set(() => SelectedMaterial, ref _selectedMaterial, value);
				// All four are needed: an order without products leaves the product and material
				// null, so Destination and DestinationFile become null and DestinationProducts
				// becomes empty.
				_destinationAndFile = _orderLog != null && _selectedOrder != null && _selectedProduct != null && value != null
					? _orderLog.GetDestinationAndFile(_selectedOrder.OrderNumber, _selectedProduct.Id, value.MaterialId)
					: null;
				// Loaded before the notifications below, so the rebound destination products
				// already carry their project.
				LoadDestinationProject();
				RaisePropertyChanged(() => Destination);
				RaisePropertyChanged(() => DestinationFile);
				RaisePropertyChanged(() => DestinationProducts);
			}
		}

		public Destination Destination => _destinationAndFile?.Destination;

		public DestinationFile DestinationFile => _destinationAndFile?.DestinationFile;

		public IEnumerable<DestinationProduct> DestinationProducts => DestinationFile?.DestinationProducts ?? new List<DestinationProduct>();

		/// <summary>
		/// The written file, when it is still there, lets each product show its patterns.
		/// </summary>
		private void LoadDestinationProject()
		{
			if (_destinationAndFile == null)
				return;

			// The file is looked for under the destination's path as recorded in the log.
			var path = Path.Combine(_destinationAndFile.Destination.Path, _destinationAndFile.DestinationFile.FileName);
			var project = ProjectUtilities.LoadProject(path, _toolCollectionSource.GetToolCollection());
			foreach (var product in _destinationAndFile.DestinationFile.DestinationProducts)
			{
				product.Project = project;
			}
		}

		/// <summary>
		/// Reads the list of order logs again.
		/// </summary>
		public void GetFiles()
		{
			var path = ApplicationContainer.WorkflowApplicationOrderLoggingDataPath;
			// A missing folder gives an empty list rather than an exception.
			_allFiles = Directory.Exists(path)
				? new DirectoryInfo(path).GetFiles("*.orders", SearchOption.AllDirectories).ToList()
				: new List<FileInfo>();
			RaisePropertyChanged(() => Files);
		}

		public void OnMonthCalendarSelection(IEnumerable<DateTime> selectedDates)
		{
			// An empty selection makes Files show every log.
			_selectedDates = selectedDates.Select(d => d.Date).ToList();
			RaisePropertyChanged(() => Files);
		}
	}
}
