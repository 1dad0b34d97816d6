/*
 * Callback signature that receives a cancel flag plus the patterns before and after an operation.
 */
using System.Collections.ObjectModel;
using Quaneren.Core;

namespace Quaneren.Presentation.Project.Features
{
    public delegate void FinishMethod(bool isCanceled, ReadOnlyCollection<Pattern> oldPatterns,
        ReadOnlyCollection<Pattern> newPatterns);
}
