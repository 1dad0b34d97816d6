/*
 * Carries one received string, plus a Handled flag that handlers may set.
 */
using System;

namespace Quaneren.Core.IO {
    public class NamedPipeDataEventArgs : EventArgs {

        public NamedPipeDataEventArgs(string data) {
            Data = data;
        }

        public string Data { get; }
        public bool Handled { get; set; }
    }
}
