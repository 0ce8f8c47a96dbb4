/*
 * Wraps an operation's value together with a success flag and a message.
 */
namespace Garrefen.Mobile.Model
{
    class CustomResult<T> where T : class
    {
        public T Value { get; set; }
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
    }
}
