/*
 * Abstract base that holds Direct2D brushes for a snapshot: an indexed read-only list plus
 * scalable and constant brush sets, which derived classes fill. ReplaceBrush swaps one list entry,
 * and Dispose releases all three.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Quaneren.Presentation.Core.Rendering;
using SharpDX.Direct2D1;

namespace Quaneren.Presentation.Core.Editors
{
    public abstract class VisualSnapshot : IDisposable
    {
        /// <summary>
        /// Backing value for HasBrushes, where 1 means true. It is written with
        /// Interlocked.Exchange.
        /// </summary>
        private int _hasBrushes;

        protected VisualSnapshot()
        {
        }

        public ReadOnlyCollection<Brush> Brushes { get; protected set; }

        public ScalableBrushes ScalableBrushes { get; protected set; }

        public ConstantBrushes ConstantBrushes { get; protected set; }

        public bool IsBrushesCloned { get; protected set; }

        public bool HasBrushes
        {
            get => _hasBrushes == 1;
            protected set => Interlocked.Exchange(ref _hasBrushes, value ? 1 : 0);
        }

        /// <summary>
        /// Builds a new read-only list instead of changing the old one. The replaced brush is not
        /// disposed here.
        /// </summary>
        public bool ReplaceBrush(int index, Brush brush)
        {
            if (index < 0 || index >= Brushes.Count)
            {
                return false;
            }

            List<Brush> list = Brushes.ToList();
            list[index] = brush;
            Brushes = list.AsReadOnly();
            return true;
        }

        public void Dispose()
        {
            foreach (Brush brush in Brushes)
            {
                brush.Dispose();
            }
            ScalableBrushes.Clear();
            ConstantBrushes.Dispose();
        }
    }
}
