namespace Evtalor.EmailSignatureManager.Shared
{
	public partial class InstalledTemplatesManager
	{
		/// <summary>
		/// The images folder name used by earlier releases ("&lt;name&gt;_images"), cleared beside the current one.
		/// </summary>
		internal static string GetOldFolderNameForImages(string folder, string templateName)
		{
			return System.IO.Path.Combine(folder, templateName + "_images");
		}
	}
}
