// Stand-in for Office's command bars (Microsoft.Office.Core), not Office itself: a menu bar of
// popups and buttons kept in memory, with only the members that the add-in, the example host and
// the tests call.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Core {
    public enum MsoControlType { msoControlButton = 1, msoControlPopup = 10 }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public class CommandBars {
        public CommandBars() {
            ActiveMenuBar = new CommandBar();
        }

        public CommandBar ActiveMenuBar { get; private set; }
    }

    public class CommandBar {
        public CommandBar() {
            Controls = new CommandBarControls();
        }

        public CommandBarControls Controls { get; private set; }

        /// <summary>
        /// The first control of that type and tag (Type.Missing matches any), searched in popups
        /// too when Recursive is true; null when there is none.
        /// </summary>
        public CommandBarControl FindControl(object Type, object Id, object Tag, object Visible, object Recursive) {
            // Id and Visible are ignored in this stub, unlike Office, where FindControl also
            // matches the control ID and can keep to visible controls.
            return Controls.Find(Type, Tag, Recursive is bool && (bool)Recursive);
        }
    }

    public class CommandBarControls : IEnumerable {
        readonly List<CommandBarControl> controls = new List<CommandBarControl>();

        public int Count {
            get { return controls.Count; }
        }

        /// <summary>
        /// This stub ignores Before and Temporary: the control always goes last and stays until
        /// deleted, whereas Office inserts it before the given position and drops temporary
        /// controls when the application closes.
        /// </summary>
        public CommandBarControl Add(object Type, object Id, object Parameter, object Before, object Temporary) {
            CommandBarControl control;
            if (Type is MsoControlType && (MsoControlType)Type == MsoControlType.msoControlPopup)
                control = new CommandBarPopup();
            else
                control = new CommandBarButton();
            control.Parent = this;
            controls.Add(control);
            return control;
        }

        internal CommandBarControl Find(object type, object tag, bool recursive) {
            foreach (CommandBarControl control in controls) {
                if ((!(type is MsoControlType) || control.Type == (MsoControlType)type) && (!(tag is string) || control.Tag == (string)tag))
                    return control;
                CommandBarPopup popup = control as CommandBarPopup;
                if (recursive && popup != null) {
                    CommandBarControl found = popup.Controls.Find(type, tag, true);
                    if (found != null) return found;
                }
            }
            return null;
        }

        internal void Remove(CommandBarControl control) {
            controls.Remove(control);
        }

        public IEnumerator GetEnumerator() {
            return controls.GetEnumerator();
        }
    }

    public abstract class CommandBarControl {
        protected CommandBarControl() {
            Enabled = true;
        }

        internal CommandBarControls Parent;

        public abstract MsoControlType Type { get; }
        public string Caption { get; set; }
        public string Tag { get; set; }
        public bool Enabled { get; set; }

        public void Delete(object Temporary) {
            Parent.Remove(this);
        }
    }

    public class CommandBarPopup : CommandBarControl {
        public CommandBarPopup() {
            Controls = new CommandBarControls();
        }

        public override MsoControlType Type {
            get { return MsoControlType.msoControlPopup; }
        }

        public CommandBarControls Controls { get; private set; }
    }

    public class CommandBarButton : CommandBarControl {
        public event _CommandBarButtonEvents_ClickEventHandler Click;

        public override MsoControlType Type {
            get { return MsoControlType.msoControlButton; }
        }

        /// <summary>
        /// A user's click: raises Click unless the button is disabled.
        /// </summary>
        public void Execute() {
            bool cancelDefault = false;
            if (Enabled && Click != null) Click(this, ref cancelDefault);
        }
    }
}
