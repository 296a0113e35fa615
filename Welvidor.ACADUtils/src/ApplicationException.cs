namespace Welvidor.Utils
{
    /// <summary>
    /// An error whose message is meant for the user, thrown by the add-in wrapper and the business
    /// logic.
    /// </summary>
    public class ApplicationException : System.Exception
    {
        public ApplicationException(string message) : base(message)
        {
        }
    }
}
