// Stand-in for WW.Cad (no registry serves it): the layouts (model space and paper spaces) of a drawing.
using System.Collections.Generic;
using WW.Cad.Model.Entities;

namespace WW.Cad.Model.Objects
{
    /// <summary>
    /// A layout and the entities drawn in it.
    /// </summary>
    public class DxfLayout
    {
        internal DxfLayout(string name, List<DxfEntity> entities)
        {
            Name = name;
            Entities = entities;
        }

        internal string Name { get; }

        public List<DxfEntity> Entities { get; }
    }

    /// <summary>
    /// The layouts of a drawing: the model layout first, then each paper space.
    /// </summary>
    public class DxfLayoutCollection : List<DxfLayout>
    {
        internal DxfLayoutCollection()
        {
        }
    }
}
