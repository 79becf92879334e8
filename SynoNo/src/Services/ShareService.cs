using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

using SynoNo.Core.Extensions;

namespace SynoNo.Services
{
	public class ShareService : IShareService
	{
		/// <summary>
		/// Returns when the share sheet request completes, not when sharing finishes.
		/// </summary>
		public async Task ShareTextAsync(string title, string text)
		{
			await Share.RequestAsync(new ShareTextRequest
			{
				Text = text,
				Title = title
			});
		}

		/// <summary>
		/// fullPath must name an existing file readable by the share target.
		/// </summary>
		public async Task ShareFileAsync(string title, string fullPath)
		{
			await Share.RequestAsync(new ShareFileRequest
			{
				Title = title,
				File = new ShareFile(fullPath)
			});
		}

		/// <summary>
		/// On iOS a non-blank subject replaces title, since iOS shows title as the subject;
		/// otherwise title is kept.
		/// </summary>
		public async Task ShareUriAsync(string title, string uri, string subject = null, string content = null)
		{
			// title is needed for the dialog
			// but iOS uses title as the subject so we need to use subject instead
			if (DeviceInfo.Platform == DevicePlatform.iOS && !subject.IsNullOrWhiteSpace())
				title = subject;

			await Share.RequestAsync(new ShareTextRequest
			{
				Uri = uri,
				Title = title,
				Subject = subject,
				Text = content
			});
		}
	}
}
