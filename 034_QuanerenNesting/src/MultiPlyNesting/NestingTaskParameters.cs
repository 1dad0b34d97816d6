/*
 * Holds a nesting task's input in one of three shapes: empty with IsContinue false, a root node
 * with its window, or an auto-nesting container.
 */
using System.Windows;
using Quaneren.Nesting.Forge;

namespace Quaneren.Nesting.MultiPlyNesting
{
    internal class NestingTaskParameters
    {
        public NestingTaskParameters()
        {
            IsContinue = false;
            ForgeWindow = null;
        }

        public NestingTaskParameters(NestNode rootNode, Window forgeWindow)
        {
            IsContinue = true;
            RootNode = rootNode;
            ForgeWindow = forgeWindow;
        }

        public NestingTaskParameters(AutoNestingContainer container)
        {
            IsContinue = true;
            AutoNestingContainer = container;
            ForgeWindow = null;
        }

        public Window ForgeWindow { get; }
        public NestNode RootNode { get; }
        public AutoNestingContainer AutoNestingContainer { get; }
        /// <summary>
        /// A public field, so callers can change it after construction, unlike the getter-only
        /// properties.
        /// </summary>
        public bool IsContinue;
    }
}
