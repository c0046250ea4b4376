/*
 * Carries the data of one keyboard event: key and text, sequence index, focused element, modifier
 * flags, input-mode flags and a handled flag. Every member is freely settable, with no validation.
 */
namespace Evlavel.Events
{
    public class KeyEventArgs
    {
        public string Key { get; set; }
        public string Text { get; set; }

        public int SequenceIndex { get; set; }

        public object FocusedElement { get; set; }

        public bool IsCtrlDown { get; set; }
        public bool IsShiftDown { get; set; }
        public bool IsAltDown { get; set; }
        public bool IsMetaDown { get; set; }

        public bool IsTextInput { get; set; }

        public bool IsIme { get; set; }
        public bool SavingTextboxValue { get; set; }

        public bool IsHandled { get; set; }
    }
}
