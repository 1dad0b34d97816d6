namespace Quaneren.Presentation.Core.Actions
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interactivity;

    using Controls;

    /// <summary>
    /// Provides a mechanism to set the keyboard focus when a specified 
    /// <see cref="FocusTargetAction"/> is raised.
    /// </summary>
    public class FocusTargetAction : TriggerAction<UIElement>
    {
        /// <summary>
        /// The state property
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(object), typeof(FocusTargetAction), new PropertyMetadata(null));

        /// <summary>
        /// The is default focus property
        /// </summary>
        public static readonly DependencyProperty IsDefaultFocusProperty = DependencyProperty.Register("IsDefaultFocus", typeof(bool), typeof(FocusTargetAction), new PropertyMetadata(false));

        /// <summary>
        /// The force focus scope check property
        /// </summary>
        public static readonly DependencyProperty ForceFocusScopeCheckProperty = DependencyProperty.Register("ForceFocusScopeCheck", typeof(bool), typeof(FocusTargetAction), new PropertyMetadata(true));

        /// <summary>
        /// The force focus on associated object property
        /// </summary>
        public static readonly DependencyProperty ForceFocusOnAssociatedObjectProperty = DependencyProperty.Register("ForceFocusOnAssociatedObject", typeof(bool), typeof(FocusTargetAction), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets the state associated with the target to be focused.
        /// </summary>
        /// <value>The state.</value>
        public object State
        {
            get { return this.GetValue(StateProperty); }
            set { this.SetValue(StateProperty, value); }
        }

        /// <summary>
        /// Gets or sets if this is the default focus target
        /// </summary>
        /// <value>
        /// <c>true</c> if is default focus; otherwise, <c>false</c>
        /// </value>
        public bool IsDefaultFocus
        {
            get { return (bool)this.GetValue(IsDefaultFocusProperty); }
            set { this.SetValue(IsDefaultFocusProperty, value); }
        }

        /// <summary>
        /// Gets or sets if the focus scope of this action's associated object should be considered before
        /// setting focus
        /// </summary>
        /// <value>
        /// <c>true</c> if the focus scope check should be performed before setting focus on the
        /// associated object; otherwise, <c>false</c>
        /// </value>
        public bool ForceFocusScopeCheck
        {
            get { return (bool)this.GetValue(ForceFocusScopeCheckProperty); }
            set { this.SetValue(ForceFocusScopeCheckProperty, value); }
        }

        /// <summary>
        /// Gets or sets if the focus should be set on this action's associated object when its focus
        /// scope already contains the keyboard focus.
        /// </summary>
        /// <value>
        /// <c>true</c> if the associated object receives focus even though its focus scope already has focus;
        /// otherwise, <c>false</c>
        /// </value>
        public bool ForceFocusOnAssociatedObject
        {
            get { return (bool)this.GetValue(ForceFocusOnAssociatedObjectProperty); }
            set { this.SetValue(ForceFocusOnAssociatedObjectProperty, value); }
        }

        /// <summary>
        /// Try to set focus on an associated object if it contains a <see cref="UniformTextBox"/>
        /// AND the association object is keyboard focused, then selects all the text within the
        /// associated object, if it is a <see cref="UniformTextBox"/>; returns <c>true</c> if
        /// text was selected; otherwise; returns <c>false</c>
        /// </summary>
        /// <returns>
        /// <c>true</c> if the associated object is a <see cref="UniformTextBox"/>, the <see cref="UniformTextBox"/>
        /// has <see cref="UniformTextBox.SelectAllOnKeyboardFocus"/> set to <c>true</c> AND the associated object
        /// has keyboard focus; otherwise; false.
        /// </returns>
        private bool TrySelectAllTextOnFocusedTextBox()
        {
            bool selectionResult = false;
            UniformTextBox targetTextBox;

            if (this.AssociatedObject != null && this.AssociatedObject.IsKeyboardFocused && (targetTextBox = this.AssociatedObject as UniformTextBox) != null && targetTextBox.SelectAllOnKeyboardFocus)
            {
                targetTextBox.SelectAll();
                selectionResult = true;
            }

            return selectionResult;
        }

        /// <summary>
        /// Provides the wiring to set the focus on the associated object based on the options.
        /// </summary>
        /// <param name="focusCheck">set to <c>true</c> if the associated object's check should
        /// be inspected before setting focus.</param>
        private void Focus(bool focusCheck = true)
        {
            if (this.AssociatedObject == null)
            {
                return;
            }

            if (focusCheck)
            {
                // should we check and see the associated object is in a focus scope?
                FrameworkElement target = FocusManager.GetFocusScope(this.AssociatedObject) as FrameworkElement;
                // If the scope already holds keyboard focus somewhere inside it, focus is not
                // stolen from that element unless ForceFocusOnAssociatedObject is set.
                if (target != null && target.IsKeyboardFocusWithin)
                {
                    if (this.ForceFocusOnAssociatedObject)
                    {
                        // the focus scope already holds the keyboard focus,
                        // so only move it to the associated element when forced.
                        this.AssociatedObject.Focus();
                    }

                    // if the target object is UniformTextBox, then attempt to select all the text within the text box.
                    this.TrySelectAllTextOnFocusedTextBox();
                    return;
                }
            }

            // A focused UniformTextBox only needs its text selected; calling Focus again would be
            // redundant, so Focus runs only when selection did not happen.
            if (!this.TrySelectAllTextOnFocusedTextBox())
            {
                this.AssociatedObject.Focus();    
            }
        }

        /// <summary>
        /// Invokes the action. This sets the <see cref="UIElement.Focus"/> on the associated 
        /// <see cref="TriggerBase.AssociatedObject"/> based on the argument
        /// contained in the parameter. If the argument is <c>null</c>,
        /// then the default focus target is set.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        protected override void Invoke(object parameter)
        {
            FocusTargetEventArgs args;
            // A state match only applies when both the event and this action carry a state; a null
            // on either side falls through to the default-focus path.
            if ((args = parameter as FocusTargetEventArgs) != null && args.State != null && this.State != null)
            {
                // if the arguments contain a state and this action object contains a state, 
                // then compare the states, if they match, invoke the focus without checking the 
                // focus scope.
                if (args.State.Equals(this.State))
                {
                    // A matching state is an explicit request for this element, so the focus scope
                    // check is skipped and focus may be taken from another element.
                    this.Focus(false);
                }
                // A non-matching state returns here, so the default focus target is not used when
                // an event names some other state.
                return;
            }

            // Reached for a null parameter, a non-FocusTargetEventArgs parameter, or when either
            // state is null.
            if (this.IsDefaultFocus)
            {
                // if this is the default focus, then invoke the focus event with a check on its
                // focus scope.
                this.Focus(this.ForceFocusScopeCheck);
            }
        }
    }
}
