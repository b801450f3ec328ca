/*
 * Static slot for the running add-in, filled by DolphinAddIn.Initialize. Once it holds an
 * instance, any further assignment throws NotSupportedException.
 */
using System;
using System.Diagnostics;

namespace Imaging.Correspondence {
    [DebuggerNonUserCode()]
    internal sealed class Globals {

        public Globals() { }

        private static DolphinAddIn _DolphinAddIn;
        internal static DolphinAddIn DolphinAddIn { 
            get { 
                return Globals._DolphinAddIn; 
            } 
            set { 
                if ((Globals._DolphinAddIn == null)) {
                    Globals._DolphinAddIn = value;
                }
                else {
                    throw new System.NotSupportedException();
                }
            }
        }
    }
}
