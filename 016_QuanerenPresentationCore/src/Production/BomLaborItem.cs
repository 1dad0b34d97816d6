using System;
using System.Reflection;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.Production
{
    /// <summary>
    /// Represents the labor hours needed by a department.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class BomLaborItem : ObservableObject
    {
        #region Variables

        private string _department;

        private double _hours;

        #endregion

        #region Events/Delegates

        /// <summary>
        /// Raised when <see cref="Hours"/> is set.
        /// </summary>
        public event EventHandler HoursChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the department performing the labor.
        /// </summary>
        public string Department
        {
            get { return _department; }
            set
            {
                Set(() => Department, ref _department, value);
            }
        }

        /// <summary>
        /// Gets or sets the hours of labor needed.
        /// </summary>
        public double Hours
        {
            get { return _hours; }
            set
            {
                Set(() => Hours, ref _hours, value);

                // The handler is copied first so an unsubscribe on another thread between the
                // check and the call cannot null it.
                var handler = HoursChanged;
                if (handler == null)
                {
                    return;
                }

                // Raised on every set, even when Set found the value unchanged.
                handler(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
