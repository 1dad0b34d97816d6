/*
 * Groups the project document, plotter and commands file name given to the constructor into one
 * read-only object. Each value is set once and exposed through a getter.
 */
using Quaneren.Core;
using Quaneren.PatternSmith.ProjectEditing;
using Quaneren.Plotting.Plotters;

namespace Quaneren.PatternSmith.Plotting
{
    internal class PlotToFileExceptionDetails
    {
        private readonly ProjectDocument _document;

        private readonly Plotter _plotter;

        private readonly string _commandsFileName;

        /// <summary>
        /// Arguments are stored as given, with no null or empty checks, and the file name is never
        /// opened or validated here.
        /// </summary>
        public PlotToFileExceptionDetails(ProjectDocument document, Plotter plotter, string commandsFileName)
        {
            _document = document;
            _plotter = plotter;
            _commandsFileName = commandsFileName;
        }

        public ProjectDocument Document
        {
            get
            {
                return _document;
            }
        }

        public Plotter Plotter
        {
            get
            {
                return _plotter;
            }
        }

        public string CommandsFileName
        {
            get
            {
                return _commandsFileName;
            }
        }

    }
}
