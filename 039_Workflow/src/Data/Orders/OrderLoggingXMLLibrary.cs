/*
 * Defines the serializable order record: an OrderFile holds Orders, each Order holds
 * OrderProducts, and each OrderProduct holds OrderProductMaterials. OrderFile builds the tree from
 * a Workflow.Orders.Order by walking its material trees. It groups them first by order id, and
 * Order.AddMaterial then groups them by product id and appends each material to its product. Each
 * class declares AtomicElement descriptors that map its members to version-1 XML names with
 * readers and builders. Each class also has a parameterless constructor that sets the defaults
 * those descriptors use.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Quaneren.Core.Serialization;
using Workflow.Orders;
using Workflow.ProductPackaging;

// ReSharper disable ArrangeThisQualifier
namespace Workflow.Data.Orders
{
    #region Order Product Material class

    [Obfuscation(Exclude=true)]
    public class OrderProductMaterial
    {
        /// <summary>
        /// Maps MaterialId; the other descriptors in this file follow the same shape of member
        /// name, default value and version-1 mapping.
        /// </summary>
        public static readonly AtomicElement<string> MaterialIdElement = new AtomicElement<string>
        (
            "MaterialId",
            "",
            new AtomicVersion<string>
            (
                1,
                OrderProductMaterialXmlConstants.V0001.IdElement,
                AtomicReader.ReadAsString,
                AtomicBuilder.BuildAsIs
            )
        );

        public static readonly AtomicElement<string> NameElement = new AtomicElement<string>
        (
            "MaterialName",
            "",
            new AtomicVersion<string>
            (
                1,
                OrderProductMaterialXmlConstants.V0001.Name,
                AtomicReader.ReadAsString,
                AtomicBuilder.BuildAsIs
            )
        );

        /// <summary>
        /// Uses empty strings rather than null, matching the descriptors' defaults.
        /// </summary>
        public OrderProductMaterial()
        {
            MaterialId = "";
            MaterialName = "";
        }

        public OrderProductMaterial(string materialId, string materialName)
        {
            MaterialId = materialId;
            MaterialName = materialName;
        }

        public string MaterialId { get; private set; }
        public string MaterialName { get; private set; }
    }

    #endregion

    #region Order Product class

    [Obfuscation(Exclude = true)]
    public class OrderProduct
    {
        public static readonly AtomicElement<string> IdElement = new AtomicElement<string>
        (
            "Id",
            "",
            new AtomicVersion<string>
            (
                1,
                OrderProductXmlConstants.V0001.IdElement,
                AtomicReader.ReadAsString,
                AtomicBuilder.BuildAsIs
            )
        );

        public static readonly AtomicElement<string> NameElement = new AtomicElement<string>
        (
            "Name",
            "",
            new AtomicVersion<string>
            (
                1,
                OrderProductXmlConstants.V0001.Name,
                AtomicReader.ReadAsString,
                AtomicBuilder.BuildAsIs
            )
        );

        /// <summary>
        /// Default 1, as set by the parameterless constructor.
        /// </summary>
        public static readonly AtomicElement<int> QuantityElement = new AtomicElement<int>
        (
            "Quantity",
            1,
            new AtomicVersion<int>
            (
                1,
                OrderProductXmlConstants.V0001.Quantity,
                AtomicReader.ReadAsInteger,
                AtomicBuilder.BuildAsIs
            )
        );

        /// <summary>
        /// Maps the private _materials list, whose entries are OrderProductMaterial records.
        /// </summary>
        public static readonly AtomicElement<List<OrderProductMaterial>> ProductsElement =
            new AtomicElement<List<OrderProductMaterial>>
            (
                "_materials",
                new List<OrderProductMaterial>(),
                new AtomicVersion<List<OrderProductMaterial>>
                (
                    1,
                    OrderProductXmlConstants.V0001.Materials,
                    OrderProductMaterialXmlReader.BuildList,
                    OrderProductMaterialXmlBuilder.BuildList
                )
            );

        private readonly List<OrderProductMaterial> _materials;

        public OrderProduct()
        {
            Quantity = 1;
            _materials = new List<OrderProductMaterial>();
        }

        /// <summary>
        /// Takes the product name before the id.
        /// </summary>
        public OrderProduct(string productName, string productId, int quantity)
        {
            Name = productName;
            Id = productId;
            Quantity = quantity;
            _materials = new List<OrderProductMaterial>();
        }

        public string Id { get; private set; }
        public string Name { get; private set; }
        public int Quantity { get; private set; }
        public List<OrderProductMaterial> Materials => _materials;

        /// <summary>
        /// Copies only the material's id and name; each call appends, so adding the same material
        /// twice yields two entries.
        /// </summary>
        public void AddMaterial(MaterialTree material)
        {
            _materials.Add(new OrderProductMaterial(material.MaterialId, material.MaterialName));
        }
    }

    #endregion

    #region Order class

    [Obfuscation(Exclude = true)]
    public class Order
    {
        /// <summary>
        /// Maps the OrderNumber property under OrderXmlConstants.V0001.IdElement.
        /// </summary>
        public static readonly AtomicElement<string> OrderPathElement = new AtomicElement<string>
        (
            "OrderNumber",
            "",
            new AtomicVersion<string>
            (
                1,
                OrderXmlConstants.V0001.IdElement,
                AtomicReader.ReadAsString,
                AtomicBuilder.BuildAsIs
            )
        );

        public static readonly AtomicElement<List<OrderProduct>> ProductsElement = new AtomicElement<List<OrderProduct>>
        (
            "_products",
            new List<OrderProduct>(),
            new AtomicVersion<List<OrderProduct>>
            (
                1,
                OrderXmlConstants.V0001.ProductsElement,
                OrderProductXmlReader.BuildList,
                OrderProductXmlBuilder.BuildList
            )
        );

        private readonly List<OrderProduct> _products;

        public Order()
        {
            _products = new List<OrderProduct>();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the product list exists before the number is
        /// set.
        /// </summary>
        public Order(string orderNumber) : this()
        {
            OrderNumber = orderNumber;
        }

        public string OrderNumber { get; private set; }

        public List<OrderProduct> Products => _products;

        /// <summary>
        /// Groups by ProductId: the first material of a product creates the OrderProduct with that
        /// material's name and quantity, and later materials only add entries. For example,
        /// materials A (product P, quantity 3) then B (P, quantity 5) give one product P with
        /// quantity 3 and materials A and B.
        /// </summary>
        public void AddMaterial(MaterialTree material)
        {
            var product = _products.Find(p => p.Id == material.ProductId);

            if (product == null)
            {
                product = new OrderProduct(material.ProductName, material.ProductId, material.Quantity);
                product.AddMaterial(material);
                _products.Add(product);
            }
            else
            {
                product.AddMaterial(material);
            }
        }
    }

    #endregion

    #region OrderFile class

    [Obfuscation(Exclude = true)]
    public class OrderFile
    {
        public static readonly AtomicElement<string> OrderPathElement = new AtomicElement<string>
        (
            "OrderPath",
            "",
            new AtomicVersion<string>
            (
                1,
                OrderFileXmlConstants.V0001.FilePath,
                AtomicReader.ReadAsString,
                AtomicBuilder.BuildAsIs
            )
        );

        /// <summary>
        /// The date is kept as text, not parsed back into a DateTime.
        /// </summary>
        public static readonly AtomicElement<string> DateElement = new AtomicElement<string>
        (
            "Date",
            "",
            new AtomicVersion<string>
            (
                1,
                OrderFileXmlConstants.V0001.DateTime,
                AtomicReader.ReadAsString,
                AtomicBuilder.BuildAsIs
            )
        );

        public static readonly AtomicElement<List<Order>> OrderElement = new AtomicElement<List<Order>>
        (
            "_orders",
            new List<Order>(),
            new AtomicVersion<List<Order>>
            (
                1,
                OrderFileXmlConstants.V0001.Orders,
                OrderXmlReader.BuildList,
                OrderXmlBuilder.BuildList
            )
        );

        private readonly List<Order> _orders;

        public OrderFile()
        {
            // The "g" format is the current culture's short date plus short time, so the stored
            // text depends on the machine's culture settings.
            Date = DateTime.Now.ToString("g");
            _orders = new List<Order>();
        }

        /// <summary>
        /// Chaining to this() stamps the current time as the date and creates the order list before
        /// the loop fills it.
        /// </summary>
        public OrderFile(Workflow.Orders.Order order) : this()
        {
            OrderPath = order.OrderPath;

            foreach (var orderMaterial in order.MaterialTrees)
            {
                // Groups material trees by OrderId in first-seen order; for example, trees for
                // orders X, Y, X give two Orders, with X holding both of its materials.
                var ord = _orders.Find(o => o.OrderNumber == orderMaterial.OrderId);

                if (ord == null)
                {
                    ord = new Order(orderMaterial.OrderId);
                    ord.AddMaterial(orderMaterial);
                    _orders.Add(ord);
                }
                else
                {
                    ord.AddMaterial(orderMaterial);
                }
            }
        }

        public string OrderPath { get; private set; }
        public string Date { get; private set; }
        public List<Order> Orders => _orders;
    }
    #endregion
}
