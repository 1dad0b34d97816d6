/*
 * Event data that carries a PsxmlDom and a Project. Both are set once in the constructor, and the
 * private setters leave them read-only to handlers.
 */
using System;
using Quaneren.Core;

namespace Quaneren.Psxml
{
    public class BuildEventArgs : EventArgs
    {
        private PsxmlDom ip;
        public PsxmlDom PsxmlDom
        {
            get { return ip; }
            private set { ip = value; }
        }

        private Project iq;
        public Project Project
        {
            get { return iq; }
            private set { iq = value; }
        }

        public BuildEventArgs(PsxmlDom doc, Project project)
        {
            this.PsxmlDom = doc;
            this.Project = project;
        }
    }
}
