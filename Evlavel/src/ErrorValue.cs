/*
 * ErrorValue carries an error message plus an optional key, level, data, exception and origin.
 * Throw wraps it in ErrorValueException, whose message is the text of Message, so a catcher can
 * recover the whole ErrorValue. WithInternalValue sets a property and returns the same instance
 * for chaining.
 */
using System;

namespace Evlavel
{
    public class ErrorValue
    {
        public ErrorValue(ITextPlaceholder message)
        {
            Message = message;
        }

        public void Throw()
        {
            throw new ErrorValueException(this);
        }

        public ITextPlaceholder Message { get; }
        public string Key { get; set; }
        public ErrorValueLevels Level { get; set; }
        public object InternalValue { get; set; }
        public object Data { get; set; }
        public Exception Exception { get; set; }
        public object Origin { get; set; }

        public override string ToString()
        {
            // Message must be non-null, because ToString and both exception constructors call
            // Message.ToString().
            return Message.ToString();
        }

        public string NotesPath { get; set; }

        public ErrorValue WithInternalValue(object value)
        {
            InternalValue = value;
            return this;
        }
    }

    public class ErrorValueException : InvalidOperationException
    {
        public ErrorValueException(ErrorValue errorValue)
            : base(errorValue.Message.ToString())
        {
            ErrorValue = errorValue;
        }

        public ErrorValueException(ErrorValue errorValue, Exception innerException)
            : base(errorValue.Message.ToString(), innerException)
        {
            ErrorValue = errorValue;
        }

        public ErrorValue ErrorValue { get; }
    }
}
