// Stand-in for Xamarin.Essentials' clipboard, whose netstandard library only throws and whose
// platform libraries don't run here: it keeps the text in memory.
namespace Xamarin.Essentials
{
    using System.Threading.Tasks;

    /// <summary>
    /// In-memory clipboard.
    /// </summary>
    public static class Clipboard
    {
        static string text;

        /// <summary>
        /// Puts text on the clipboard.
        /// </summary>
        /// <param name="value">The text to keep.</param>
        public static Task SetTextAsync(string value)
        {
            text = value;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Gets the text on the clipboard.
        /// </summary>
        /// <returns>The text last set, or null.</returns>
        public static Task<string> GetTextAsync() => Task.FromResult(text);
    }
}
