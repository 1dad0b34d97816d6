/*
 * Collects what a workflow run did, meaning the orders it processed and the files it created per
 * destination, and persists that as a versioned XML .orders file. Processed orders are appended as
 * OrderFile snapshots. Created files are grouped under one Destination per path; recalled files
 * are removed, and a destination is dropped once it has no files left. WriteLog saves the
 * collected data into a year_month folder under the order logging path, and Load reads such a file
 * back into an OrderLog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quaneren.Core.IO;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core;
using Workflow.Composition;
using Workflow.Data.Product;
using Workflow.Orders;
using Workflow.ProductPackaging;

namespace Workflow.Data.Orders
{
    [AtomicInstance]
    public class OrderLog
    {
        /// <summary>
        /// Maps the private _orderFiles list; the first argument matches the field name.
        /// </summary>
        public static readonly AtomicElement<List<OrderFile>> OrderFilesElement = new AtomicElement<List<OrderFile>>
        (
            "_orderFiles",
            new List<OrderFile>(),
            new AtomicVersion<List<OrderFile>>(1, OrderLogXmlConstants.V0001.OrderFiles, OrderFileXmlReader.BuildList, OrderFileXmlBuilder.BuildList)
        );

        /// <summary>
        /// Maps the private _destinations list, stored under the FilesCreated XML name and built by
        /// the Destination reader and builder.
        /// </summary>
        public static readonly AtomicElement<List<Destination>> DestinationsElement = new AtomicElement<List<Destination>>
        (
            "_destinations",
            new List<Destination>(),
            new AtomicVersion<List<Destination>>(1, OrderLogXmlConstants.V0001.FilesCreated, DestinationXmlReader.BuildList, DestinationXmlBuilder.BuildList)
        );

        private readonly List<OrderFile> _orderFiles;
        private readonly List<Destination> _destinations;

        public OrderLog()
        {
            _orderFiles = new List<OrderFile>();
            _destinations = new List<Destination>();
        }

        public bool HasInfo
        {
            // True when either list has an entry; WriteLog uses it to skip writing an empty log.
            get => _orderFiles.Any() || _destinations.Any();
        }

        public List<Order> GetOrders()
        {
            // Flattens the orders of every logged file into a new list; an order logged in two
            // files appears twice.
            return _orderFiles.SelectMany(o => o.Orders).ToList();
        }

        public DestinationAndFile GetDestinationAndFile(string order, string productId, string materialId)
        {
            // Returns the first destination, in list order, that holds the file; returns null when
            // none does.
            foreach (var destination in _destinations)
            {
                if (destination.HasDestinationFile(order, productId, materialId))
                {
                    return new DestinationAndFile(destination, destination.GetDestinationFile(order, productId, materialId));
                }
            }

            return null;
        }

        public void LogProcessedOrder(Workflow.Orders.Order order)
        {
            // Each call appends a new snapshot, even for an order that is already logged.
            _orderFiles.Add(new OrderFile(order));
        }

        //----------------------------------------------------------------------------------
        // F11223344 create destinations/files from packages and materials
        //----------------------------------------------------------------------------------
        public void LogFile(PackageDestination destination, PackageMaterialTree materialTree)
        {
            // Destinations are matched by Path, so files for the same path share one Destination
            // entry.
            var destinationToLog = _destinations.Find(d => d.Path == destination.Path);

            if (destinationToLog == null)
            {
                destinationToLog = new Destination(destination);
                destinationToLog.AddFile(materialTree);
                _destinations.Add(destinationToLog);
            }
            else
            {
                destinationToLog.AddFile(materialTree);
            }
        }

        //----------------------------------------------------------------------------------
        // F11223344 recall files from destinations//
        //----------------------------------------------------------------------------------
        public void RecallLogFile(PackageDestination destination, PackageMaterialTree materialTree)
        {
            var destinationToRecall = _destinations.Find(d => d.Path == destination.Path);

            if (destinationToRecall != null)
            {
                destinationToRecall.RemoveFile(materialTree);

                // An emptied destination is removed so the log carries no destination without
                // files; a path that is not in the log is ignored.
                if (!destinationToRecall.HasFiles)
                    _destinations.Remove(destinationToRecall);
            }
        }

        public void WriteLog()
        {
            if (!HasInfo)
            {
                return;
            }

            // Read once so the folder and the file name come from the same moment.
            var localTime = DateTime.Now;
            // Gives one folder per year and month.
            var dateFolder = localTime.ToString("yyyy_MM");
            var orderLoggingDataPath = ApplicationContainer.WorkflowApplicationOrderLoggingDataPath;
            var logFolder = Path.Combine(orderLoggingDataPath, dateFolder);

            if (!Directory.Exists(logFolder))
            {
                CommonFolderAccess.CreateFolders(logFolder);
            }

            // The name is month-day-hour;minute, with a semicolon because a colon is not allowed
            // in Windows file names. Two writes in the same minute get the same name, and the
            // later save replaces the earlier file.
            var fileName = localTime.ToString("MM-dd-HH;mm") + ".orders";
            var destinationPath = Path.Combine(logFolder, fileName);

            Save(destinationPath, this);
        }
        
        //------------------ Load and Save methods -------------------------
        public static OrderLog Load(string fileName)
        {
            // A missing file, a missing root or a missing version attribute each return null
            // instead of throwing.
            if (!File.Exists(fileName))
            {
                return null;
            }

            var errors = new AtomicErrorRecord();
            var document = System.Xml.Linq.XDocument.Load(fileName);

            if (document.Root == null)
            {
                errors.Add("Missing root element on Workflow Order Log File.");
                return null;
            }

            // The version attribute name comes from WorkflowProductXmlConstants, not from
            // OrderLogXmlConstants.
            var version = document.Root.Attribute(WorkflowProductXmlConstants.Version);

            if (version == null)
            {
                errors.Add("Missing version attribute on Workflow Order Log File.");
                return null;
            }
            
            {
                // Reads the attribute as an integer, passing a delegate that returns
                // OrderLogXmlConstants.CurrentVersion as the default; the resulting number chooses
                // which element version the reader builds.
                var number = AtomicReader.ReadAsInteger(version.Value, () => OrderLogXmlConstants.CurrentVersion, errors);
                var result = OrderLogXmlReader.BuildObject(document.Root, number, errors);
                
                // Errors gathered while reading are written to the shared atomic error log
                // together with the product version.
                errors.WriteToFile(ApplicationContainer.DefaultAtomicErrorLogFileLocation, ApplicationContainer.Help.AboutProduct.Version);

                return result;
            }
        }

        public static void Save(string fileName, OrderLog orderLog)
        {
            try
            {
                // Always writes the current version, whatever version the log was loaded from.
                var element = OrderLogXmlBuilder.BuildElement(OrderLogXmlConstants.Root, orderLog, OrderLogXmlConstants.CurrentVersion);
                var document = new System.Xml.Linq.XDocument(element);

                document.Save(fileName);
            }
            catch (Exception e)
            {
                // Failures are shown to the user and not rethrown, so callers such as WriteLog
                // return normally.
                UniformMessageBox.ShowError(e.Message);
            }
        }
    }

    /// <summary>
    /// Pairs a Destination with one of its files, as returned by GetDestinationAndFile.
    /// </summary>
    public class DestinationAndFile
    {
        public Destination Destination { get; }
        public DestinationFile DestinationFile { get; }

        public DestinationAndFile(Destination destination, DestinationFile destinationFile)
        {
            Destination = destination;
            DestinationFile = destinationFile;
        }
    }
}
