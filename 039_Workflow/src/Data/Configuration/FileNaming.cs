/*
 * Holds the ordered tags used to name output files and serializes them through FileTagXmlReader
 * and FileTagXmlBuilder. The list constructor passes its input through CheckTags, which leaves
 * exactly one tag of each of four kinds with at least one enabled. The parameterless constructor
 * starts with all four kinds in a fixed order.
 */
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Configuration
{
    public class FileNaming
    {
        public static readonly AtomicElement<List<FileTag>> PropertiesElement = new AtomicElement<List<FileTag>>(
            nameof(_fileTags),
            new List<FileTag>(),
            new AtomicVersion<List<FileTag>>(1, TagXmlConstants.V0001.OutputFileTags, FileTagXmlReader.BuildList, FileTagXmlBuilder.BuildList));
        

        private List<FileTag> _fileTags;

        public FileNaming(List<FileTag> fileTags)
        {
            // CheckTags then replaces this field with a new list, so the caller's list itself is
            // never changed.
            _fileTags = fileTags;
            CheckTags();
        }

        public FileNaming()
        {
            _fileTags = new List<FileTag>()
            {
                new MaterialNameTag(),
                new MaterialIdTag(),
                new OrderTag(),
                new DateTag()
            };
        }

        public List<FileTag> FileTags => _fileTags;

        private void CheckTags()
        {
            // A null input is treated as empty, so all four tags are added disabled and the
            // material name tag is then enabled.
            if (_fileTags == null)
            {
                _fileTags = new List<FileTag>();
            }

            List<FileTag> output = new List<FileTag>();

            bool foundMaterialName = false;
            bool foundMaterialId = false;
            bool foundOrder = false;
            bool foundDate = false;

            int enabledCount = 0;

            foreach (FileTag fileTag in _fileTags)
            {
                // The first tag of each kind is kept in input order and later duplicates are
                // skipped; tags of any other type match no case and are dropped.
                switch (fileTag)
                {
                    case MaterialNameTag _:
                    {
                        if (foundMaterialName)
                        {
                            // This break leaves only the switch, and the loop goes on to the next
                            // tag.
                            break;
                        }

                        foundMaterialName = true;
                        output.Add(fileTag);
                        // Only kept tags count as enabled, so an enabled duplicate that is skipped
                        // adds nothing.
                        enabledCount = fileTag.Enabled ? enabledCount + 1 : enabledCount;
                        break;
                    }

                    case MaterialIdTag _:
                    {
                        if (foundMaterialId)
                        {
                            break;
                        }

                        foundMaterialId = true;
                        output.Add(fileTag);
                        enabledCount = fileTag.Enabled ? enabledCount + 1 : enabledCount;
                        break;
                    }

                    case OrderTag _:
                    {
                        if (foundOrder)
                        {
                            break;
                        }

                        foundOrder = true;
                        output.Add(fileTag);
                        enabledCount = fileTag.Enabled ? enabledCount + 1 : enabledCount;
                        break;
                    }

                    case DateTag _:
                    {
                        if (foundDate)
                        {
                            break;
                        }

                        foundDate = true;
                        output.Add(fileTag);
                        enabledCount = fileTag.Enabled ? enabledCount + 1 : enabledCount;
                        break;
                    }
                }
            }

            // Missing kinds are appended disabled, after the kept tags, in the fixed order name,
            // id, order, date.
            if (!foundMaterialName)
            {
                output.Add(new MaterialNameTag(false));
            }

            if (!foundMaterialId)
            {
                output.Add(new MaterialIdTag(false));
            }

            if (!foundOrder)
            {
                output.Add(new OrderTag(false));
            }

            if (!foundDate)
            {
                // A missing date tag is added with the MonthDay format.
                output.Add(new DateTag(false, DateFormat.MonthDay));
            }

            // If no tag is enabled, the first entry is enabled. For example, [Date off, Order off,
            // Date on] keeps the first Date and Order, appends name and id, counts zero because
            // the enabled Date was skipped, and so enables the first Date.
            if (enabledCount == 0)
            {
                // WithEnabled's result is stored back at index 0.
                output[0] = output[0].WithEnabled(true);
            }

            _fileTags = output;
        }
    }
}
