using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Tools;
using Quaneren.Presentation.Nesting;
using Quaneren.Presentation.Pattern;
using Quaneren.Presentation.Pattern.Elements;
using Quaneren.Presentation.Pattern.Tools;
using Quaneren.Presentation.Project;
using GalaSoft.MvvmLight.Command;
using System;
using System.Windows;
using Unity;

namespace Quaneren.PatternSmith.PatternEditing {
    public partial class EditorWindowContext : Quaneren.Core.ObservableObject, IPatternEditingSource, IToolInputSource, IPlottingToolCollectionSource, IUniformPatternImageDataSource, IFocusableContentHost, IScrollIntoViewDataContext, IServiceProvider {
    }
}
