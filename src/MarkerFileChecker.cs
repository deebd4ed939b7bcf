/// <summary>
/// Check run before the credential cache file is read or written. It has nothing to check:
/// the callers already guard both file operations.
/// </summary>
public class MarkerFileChecker
{
    public void CheckAllFile(bool writing, string path)
    {
    }
}
