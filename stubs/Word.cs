// Stand-in for Word's object model (Microsoft.Office.Interop.Word), not Word itself: a plain host
// that keeps each open document's text, variables and OLE shapes in memory, with only the members
// that the add-in, the example host and the tests call.
using Microsoft.Office.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Word {
    public enum WdSaveFormat { wdFormatDocument97 = 0 }
    public enum WdCollapseDirection { wdCollapseEnd = 0, wdCollapseStart = 1 }

    public delegate void ApplicationEvents4_DocumentBeforeSaveEventHandler(Document Doc, ref bool SaveAsUI, ref bool Cancel);
    public delegate void ApplicationEvents4_DocumentBeforeCloseEventHandler(Document Doc, ref bool Cancel);

    public class Application {
        public event ApplicationEvents4_DocumentBeforeSaveEventHandler DocumentBeforeSave;
        public event ApplicationEvents4_DocumentBeforeCloseEventHandler DocumentBeforeClose;

        public Application() {
            Documents = new Documents(this);
            CommandBars = new CommandBars();
        }

        public Documents Documents { get; private set; }
        public CommandBars CommandBars { get; private set; }
        public bool Visible { get; set; }

        /// <summary>
        /// The window of the last opened document still open, or null when none is.
        /// </summary>
        public Window ActiveWindow {
            get { return Documents.Count == 0 ? null : Documents.Last.Window; }
        }

        public void Activate() {
        }

        /// <summary>
        /// The user saves doc: DocumentBeforeSave is raised, and unless a handler cancels, the
        /// text is written to the document's file.
        /// </summary>
        public void UserSave(Document doc) {
            if (BeforeSave(doc)) doc.Write(doc.FullName);
        }

        /// <summary>
        /// The user closes doc: DocumentBeforeClose is raised, and unless a handler cancels, it
        /// closes.
        /// </summary>
        public void UserClose(Document doc) {
            if (BeforeClose(doc)) Documents.Remove(doc);
        }

        /// <summary>
        /// Raises DocumentBeforeSave, as Word does for the user's saves and for SaveAs alike; false
        /// when a handler cancels.
        /// </summary>
        internal bool BeforeSave(Document doc) {
            bool saveAsUI = false, cancel = false;
            if (DocumentBeforeSave != null) DocumentBeforeSave(doc, ref saveAsUI, ref cancel);
            return !cancel;
        }

        /// <summary>
        /// Raises DocumentBeforeClose, as Word does for the user's closes and for Close alike; false
        /// when a handler cancels.
        /// </summary>
        internal bool BeforeClose(Document doc) {
            bool cancel = false;
            if (DocumentBeforeClose != null) DocumentBeforeClose(doc, ref cancel);
            return !cancel;
        }
    }

    /// <summary>
    /// The class that the host creates; the runtime hands it over as Application.
    /// </summary>
    public class ApplicationClass : Application {
    }

    public class Documents : IEnumerable {
        readonly List<Document> documents = new List<Document>();
        int added;

        internal Documents(Application application) {
            Application = application;
        }

        internal Application Application { get; private set; }

        public int Count {
            get { return documents.Count; }
        }

        internal Document Last {
            get { return documents[documents.Count - 1]; }
        }

        /// <summary>
        /// Opens a new untitled document holding the text of the Template file; an empty or
        /// missing template name gives a blank document.
        /// </summary>
        public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible) {
            string template = Template as string;
            string text = string.IsNullOrEmpty(template) ? "" : File.ReadAllText(template);
            Document doc = new Document(this, "Document" + (++added), text);
            documents.Add(doc);
            return doc;
        }

        internal void Remove(Document doc) {
            documents.Remove(doc);
        }

        public IEnumerator GetEnumerator() {
            return documents.GetEnumerator();
        }
    }

    public class Document {
        readonly Documents owner;

        internal Document(Documents owner, string name, string text) {
            this.owner = owner;
            Name = FullName = name;
            Text = text;
            Saved = true;
            Variables = new Variables(this);
            Shapes = new Shapes(this);
            Window = new Window(this);
        }

        public string Name { get; private set; }
        public string FullName { get; private set; }
        public bool Saved { get; set; }
        public string Text { get; internal set; }
        public Variables Variables { get; private set; }
        public Shapes Shapes { get; private set; }
        internal Window Window { get; private set; }

        public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
                           ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended,
                           ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat, ref object SaveFormsData,
                           ref object SaveAsAOCELetter, ref object Encoding, ref object InsertLineBreaks,
                           ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks) {
            if (!owner.Application.BeforeSave(this)) return;
            FullName = (string)FileName;
            Name = Path.GetFileName(FullName);
            Write(FullName);
        }

        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument) {
            if (owner.Application.BeforeClose(this)) owner.Remove(this);
        }

        internal void Write(string fileName) {
            File.WriteAllText(fileName, Text);
            Saved = true;
        }
    }

    public class Variable {
        readonly Variables owner;

        internal Variable(Variables owner, string name, object value) {
            this.owner = owner;
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public object Value { get; set; }

        public void Delete() {
            owner.Remove(this);
        }
    }

    /// <summary>
    /// A document's variables; adding or deleting one leaves the document unsaved.
    /// </summary>
    public class Variables : IEnumerable {
        readonly Document doc;
        readonly List<Variable> variables = new List<Variable>();

        internal Variables(Document doc) {
            this.doc = doc;
        }

        /// <summary>
        /// The variable of that name; like Word, a missing name is an error.
        /// </summary>
        public Variable this[object Index] {
            get {
                Variable found = variables.Find(v => v.Name == (string)Index);
                if (found == null) throw new ArgumentException("No document variable named " + Index);
                return found;
            }
        }

        public Variable Add(string Name, ref object Value) {
            Variable added = new Variable(this, Name, Value);
            variables.Add(added);
            doc.Saved = false;
            return added;
        }

        internal void Remove(Variable variable) {
            variables.Remove(variable);
            doc.Saved = false;
        }

        public IEnumerator GetEnumerator() {
            return variables.GetEnumerator();
        }
    }

    public class Shape {
        internal Shape(string classType, Range anchor) {
            ClassType = classType;
            Anchor = anchor;
        }

        public string ClassType { get; private set; }
        public Range Anchor { get; private set; }
    }

    public class Shapes : IEnumerable {
        readonly Document doc;
        readonly List<Shape> shapes = new List<Shape>();

        internal Shapes(Document doc) {
            this.doc = doc;
        }

        /// <summary>
        /// Records an OLE object of ClassType anchored at Anchor; the other arguments are ignored.
        /// </summary>
        public Shape AddOLEObject(ref object ClassType, ref object FileName, ref object LinkToFile, ref object DisplayAsIcon,
                                  ref object IconFileName, ref object IconIndex, ref object IconLabel, ref object Left,
                                  ref object Top, ref object Width, ref object Height, ref object Anchor) {
            Shape shape = new Shape((string)ClassType, (Range)Anchor);
            shapes.Add(shape);
            doc.Saved = false;
            return shape;
        }

        public IEnumerator GetEnumerator() {
            return shapes.GetEnumerator();
        }
    }

    public class Window {
        internal Window(Document doc) {
            Document = doc;
            Selection = new Selection(doc);
        }

        public Document Document { get; private set; }
        public Selection Selection { get; private set; }
    }

    public class Range {
        internal Range(int start, int end) {
            Start = start;
            End = end;
        }

        public int Start { get; private set; }
        public int End { get; private set; }
    }

    /// <summary>
    /// The caret or selected span of a document's text, starting at its beginning.
    /// </summary>
    public class Selection {
        readonly Document doc;
        int start, end;

        internal Selection(Document doc) {
            this.doc = doc;
        }

        public Range Range {
            get { return new Range(start, end); }
        }

        public void SetRange(int Start, int End) {
            start = Start;
            end = End;
        }

        public void Collapse(ref object Direction) {
            if (Direction is WdCollapseDirection && (WdCollapseDirection)Direction == WdCollapseDirection.wdCollapseEnd)
                start = end;
            else
                end = start;
        }

        /// <summary>
        /// Replaces the selected text with Text and leaves the caret after it.
        /// </summary>
        public void TypeText(string Text) {
            doc.Text = doc.Text.Remove(start, end - start).Insert(start, Text);
            start = end = start + Text.Length;
            doc.Saved = false;
        }
    }
}
