/*
 * Collects a value with lists of errors and informational messages, so results from several calls
 * can be merged. AddMessage and AddError drop null or whitespace entries, while the Range methods
 * append lists as given. AddStates merges another result's errors and its joined message.
 * AddResult also takes the other value when its type fits, and copies messages one by one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garrefen.Dto.Transient
{
    public interface ICustomResult
    {
        void AddMessage(string message);
        void AddError(string error);
    }

    public class CustomResult<T> : ICustomResult where T : class
    {
        private readonly List<string> _messages = new List<string>();

        public T Value { get; set; }

        public List<string> Errors { get; } = new List<string>();

        public string Message
        {
            get
            {
                string val = null;
                // Joins messages with newlines. An empty list, or only blank entries, gives null
                // instead of an empty string.
                try { val = string.Join(Environment.NewLine, _messages); if (string.IsNullOrWhiteSpace(val)) { val = null; } } catch (Exception) { }
                return val;
            }
        }

        /// <summary>
        /// Becomes true once any error is stored; messages never affect it.
        /// </summary>
        public bool IsError { get { return Errors.Any(); } }

        public void AddMessage(string message)
        {
            if (!string.IsNullOrWhiteSpace(message))
            {
                _messages.Add(message);
            }
        }
        public void AddError(string error)
        {
            if (!string.IsNullOrWhiteSpace(error))
            {
                Errors.Add(error);
            }
        }

        /// <summary>
        /// customResult must not be null. Its messages arrive as one joined entry: ["a","b"]
        /// becomes a single "a", newline, "b" message. A null Message is skipped by AddMessage.
        /// </summary>
        public void AddStates<T2>(CustomResult<T2> customResult, bool addErrors = true, bool addMessages = true) where T2 : class
        {
            if (addErrors)
            {
                AddErrorsRange(customResult.Errors);
            }
            if (addMessages)
            {
                this.AddMessage(customResult.Message);
            }
        }

        /// <summary>
        /// No whitespace filtering here, unlike AddMessage, though Message still returns null if
        /// every entry is blank.
        /// </summary>
        public void AddMessageRange(List<string> messages)
        {
            _messages.AddRange(messages);
        }

        public void AddErrorsRange(List<string> errors)
        {
            Errors.AddRange(errors);
        }

        public void AddResult<T2>(CustomResult<T2> customResult) where T2 : class
        {
            // A null Value is not T, so the existing Value is kept. A Value of an unrelated type
            // is also ignored.
            if (customResult.Value is T)
            {
                Value = customResult.Value as T;
            }
            // Copies messages one by one, keeping separate entries instead of one merged message
            // as AddStates does.
            AddMessageRange(customResult._messages);
            AddErrorsRange(customResult.Errors);
        }
    }
}
