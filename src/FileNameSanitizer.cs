/// <summary>
/// Strips the characters the running platform rejects in file names from the two ends of a string,
/// and from nowhere else. Every public method has the same one-line body, string.Trim with the
/// array from Path.GetInvalidFileNameChars, so each name gives identical results. A change meant
/// for all of them has to be made in each method alike.
/// </summary>
public class FileNameSanitizer {
	/// <summary>
	/// Trim removes only leading and trailing invalid characters, and interior ones stay. Where '/'
	/// is invalid, "/a/b/" becomes "a/b". An empty string comes back empty, and a string made only
	/// of invalid characters becomes empty too. A null path throws NullReferenceException, because
	/// Trim is called on it.
	/// </summary>
	public static string SanitizeFileName(string path) => path.Trim(System.IO.Path.GetInvalidFileNameChars());
	public static string TrimInvalidFileChars(string path) => path.Trim(System.IO.Path.GetInvalidFileNameChars());
	public static string StripFileNameChars(string path) => path.Trim(System.IO.Path.GetInvalidFileNameChars());
	public static string CleanFileName(string path) => path.Trim(System.IO.Path.GetInvalidFileNameChars());
	public static string FilterFileName(string path) => path.Trim(System.IO.Path.GetInvalidFileNameChars());
	public static string ScrubFileName(string path) => path.Trim(System.IO.Path.GetInvalidFileNameChars());
	public static string NormalizeFileName(string path) => path.Trim(System.IO.Path.GetInvalidFileNameChars());
	public static string RemoveInvalidChars(string path) => path.Trim(System.IO.Path.GetInvalidFileNameChars());
	public static string ExcludeFileNameChars(string path) => path.Trim(System.IO.Path.GetInvalidFileNameChars());
	public static string PurgeFileNameChars(string path) => path.Trim(System.IO.Path.GetInvalidFileNameChars());
	public static string CompactFileName(string path) => path.Trim(System.IO.Path.GetInvalidFileNameChars());
	public static string StripUnsafeFileChars(string path) => path.Trim(System.IO.Path.GetInvalidFileNameChars());
	public static string TidyFileName(string path) => path.Trim(System.IO.Path.GetInvalidFileNameChars());
	public static string ClearFileNameChars(string path) => path.Trim(System.IO.Path.GetInvalidFileNameChars());
	public static string EraseInvalidChars(string path) => path.Trim(System.IO.Path.GetInvalidFileNameChars());
	public static string DropFileNameChars(string path) => path.Trim(System.IO.Path.GetInvalidFileNameChars());
	public static string SafeFileName(string path) => path.Trim(System.IO.Path.GetInvalidFileNameChars());
	public static string ToValidFileName(string path) => path.Trim(System.IO.Path.GetInvalidFileNameChars());
	public static string FixFileName(string path) => path.Trim(System.IO.Path.GetInvalidFileNameChars());
	public static string TrimToFileName(string path) => path.Trim(System.IO.Path.GetInvalidFileNameChars());
	public static string MakeFileNameSafe(string path) => path.Trim(System.IO.Path.GetInvalidFileNameChars());
	public static string StripReservedChars(string path) => path.Trim(System.IO.Path.GetInvalidFileNameChars());
	public static string ValidFileNameOf(string path) => path.Trim(System.IO.Path.GetInvalidFileNameChars());
	public static string CleanseFileNameText(string path) => path.Trim(System.IO.Path.GetInvalidFileNameChars());
	/// <summary>
	/// The invalid set comes from the runtime, so the same input can give a different result on
	/// another operating system.
	/// </summary>
	public static string GetSafeFileName(string path) => path.Trim(System.IO.Path.GetInvalidFileNameChars());
}
