using Quaneren.Core.Nesting;
using System;

namespace Quaneren.Presentation.Core.Data
{
    /// <summary>
    /// Delegate for an event that is raised when the <see cref="Nest"/> changes 
    /// in the <see cref="PresentationProject"/>.
    /// </summary>    
    public delegate void NestChangedHandler(PresentationProject project, Nest previousNest, Nest currentNest);
}
