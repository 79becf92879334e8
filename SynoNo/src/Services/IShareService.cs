/*
 * Asynchronous sharing of plain text, a file given by its full path, or a URI, each under a title.
 */
using System.Threading.Tasks;

namespace SynoNo.Services
{
    public interface IShareService
    {
        Task ShareTextAsync(string title, string text);

        Task ShareFileAsync(string title, string fullPath);

        Task ShareUriAsync(string title, string uri, string subject, string content);
    }
}
