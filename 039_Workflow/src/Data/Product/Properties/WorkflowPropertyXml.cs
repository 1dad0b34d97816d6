/*
 * Writes a mixed list of WorkflowProperty subclasses to XML and reads it back. On writing, the
 * runtime type of each property selects the matching type-specific builder. On reading, each child
 * element's local name is matched against the same type names to pick a reader. Round trips depend
 * on BuildList naming each child after the property's runtime type, because ReadObject uses that
 * name to choose a reader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Product.Properties
{
	public static class WorkflowPropertyXmlBuilder
	{
		#region Object build method

		public static XElement BuildElement(XName name, WorkflowProperty data, int version)
		{
			// Cases are tested in order and the first match wins, so a subclass placed below a
			// case for its base type would be handled as the base type.
			switch (data)
			{
				case WorkflowMaterialIdProperty material:
					return AtomicBuilder.BuildElement(WorkflowMaterialIdPropertyXmlBuilder.Builders, name, material, version);
				case WorkflowPatternRotationProperty rotation:
					return AtomicBuilder.BuildElement(WorkflowPatternRotationPropertyXmlBuilder.Builders, name, rotation, version);
				case WorkflowPatternInitialRotation initial:
					return AtomicBuilder.BuildElement(WorkflowPatternInitialRotationPropertyBuilder.Builders, name, initial, version);
				case WorkflowProductQuantity quantity:
					return AtomicBuilder.BuildElement(WorkflowProductQuantityXmlBuilder.Builders, name, quantity, version);
				case WorkflowProductOrderId order:
					return AtomicBuilder.BuildElement(WorkflowProductOrderIdXmlBuilder.Builders, name, order, version);
				case WorkflowProductBin bin:
					return AtomicBuilder.BuildElement(WorkflowProductBinXmlBuilder.Builders, name, bin, version);
				case WorkflowProductTemplatesVariable variable:
					// Template variables go through their own ElementBuilder object rather than a
					// Builders table passed to AtomicBuilder.
					return WorkflowProductTemplatesVariableXml.ElementBuilder.BuildElement(name, variable, version);
				case WorkflowTextReplacementProperty textReplacement:
					return AtomicBuilder.BuildElement(WorkflowTextReplacementPropertyXmlBuilder.Builders, name, textReplacement, version);
			}
			// Reached for any type without a case and also for null, because type patterns never
			// match null.
			throw new ArgumentOutOfRangeException("data");
		}

		public static XElement BuildList(XName name, IEnumerable<WorkflowProperty> data, int version)
		{
			// The child name must be the runtime type name, because that is the only key
			// ReadObject uses to recognise a property.
			return new XElement(name,
			       	from p in data
			       	select BuildElement(p.GetType().Name, p, version));
		}
		#endregion
	}

	public static class WorkflowPropertyXmlReader
	{
		/// <summary>
		/// Only the local name is compared, so a namespace on the element does not affect which
		/// reader is chosen.
		/// </summary>
		private static WorkflowProperty ReadObject(XElement element, int version,
			Quaneren.Core.Serialization.AtomicErrorRecord errorRecord)
		{
			//Reading properties for the Order
			if (element.Name.LocalName == typeof(WorkflowMaterialIdProperty).Name)
				return WorkflowMaterialIdPropertyXmlReader.BuildObject(element, version, null, errorRecord);
			if (element.Name.LocalName == typeof(WorkflowPatternRotationProperty).Name)
				return WorkflowPatternRotationPropertyXmlReader.BuildObject(element, version, null, errorRecord);
			if (element.Name.LocalName == typeof(WorkflowProductQuantity).Name)
				return WorkflowProductQuantityXmlReader.BuildObject(element, version, null, errorRecord);
			if (element.Name.LocalName == typeof(WorkflowPatternInitialRotation).Name)
				return WorkflowPatternInitialRotationPropertyXmlReader.BuildObject(element, version, null, errorRecord);
			if (element.Name.LocalName == typeof(WorkflowProductOrderId).Name)
				return WorkflowProductOrderIdXmlReader.BuildObject(element, version, null, errorRecord);
			if (element.Name.LocalName == typeof(WorkflowProductBin).Name)
				return WorkflowProductBinXmlReader.BuildObject(element, version, null, errorRecord);
			if (element.Name.LocalName == typeof(WorkflowProductTemplatesVariable).Name)
				return WorkflowProductTemplatesVariableXml.ObjectBuilder.BuildObject(element, version, null, errorRecord);
			if (element.Name.LocalName == typeof(WorkflowTextReplacementProperty).Name)
				return WorkflowTextReplacementPropertyXmlReader.BuildObject(element, version, null, errorRecord);

			// An unrecognised element name ends the whole list read with this exception instead of
			// being skipped.
			throw new ArgumentOutOfRangeException("element");
		}


		public static List<WorkflowProperty> ReadAsList(XElement element, int version,
			Func<List<WorkflowProperty>> defaultValueFunction,
			Quaneren.Core.Serialization.AtomicErrorRecord errorRecord)
		{
			// ToList reads the elements immediately. Null results from a type reader are dropped,
			// so the list can be shorter than the number of child elements.
			return (from e in element.Elements()
			        let p = ReadObject(e, version, errorRecord)
			        where (p != null)
			        select p).ToList();
		}
	}
}
