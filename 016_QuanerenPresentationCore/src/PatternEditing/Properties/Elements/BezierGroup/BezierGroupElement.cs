using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.BezierGroup
{
    /// <summary>
    /// List entry for a group of Bezier curves. It shows the control-point count and flags groups
    /// that are too small.
    /// </summary>
    [SuppressMessage("ReSharper", "NotAccessedField.Local")]
    [SuppressMessage("ReSharper", "UnusedMember.Local")]
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    [Obfuscation(Exclude = true)]
    public class BezierGroupElement : BaseElement
    {
        private readonly BezierGroupEntity _entity;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BezierGroupElement"/> class.
        /// </summary>
        /// <param name="host">The host.</param>
        /// <param name="entity">The entity.</param>
        public BezierGroupElement(IToolHost host, BezierGroupEntity entity)
            : base(host, entity)
        {
            _entity = entity;
        }

        #endregion
            
        #region Appearance

        /// <summary>
        /// Gets the name of the image.
        /// </summary>
        public override string ImageName
        {
            get { return "Bezier"; }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public String Name
        {
            get { return Resources.Bezier; }
        }
        /// <summary>
        /// Gets the details.
        /// </summary>
        public String Details
        {
            // ControlPoints is enumerated with Count(), so each read of Details walks the sequence
            // again.
            get { return String.Format(CultureInfo.CurrentCulture, "{0} {1}", _entity.ControlPoints.Count(), Resources.ControlPoints); }
        }

        /// <summary>
        /// Gets the errors visibility.
        /// </summary>
        public override Visibility ErrorsVisibility
        {
            get
            {
                // The error marker shows when the group has fewer than four control points, which
                // is also the case for an empty group.
                return _entity.ControlPoints.Count() < 4 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #endregion
    }
}
