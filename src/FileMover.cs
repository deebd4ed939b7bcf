/*
 * Moves files into a target directory under their own names, creating that directory when it is
 * missing. Each batch method walks its sequence in order and hands every file to one single-file
 * method. The single-file method checks the target, creates it if absent, then moves the file to a
 * path built from the target's full name and the file's name. Nothing is shared between calls
 * except the file system and the FileInfo and DirectoryInfo objects the caller passes in. An
 * exception from any move ends the batch at that file, so earlier files stay moved and later ones
 * are never tried.
 */
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Every member is static and there are no fields, so no instance or call order is needed. The
/// batch methods differ only in which single-file method they call, and every single-file method
/// shown has the same body.
/// </summary>
public class FileMover {
    /// <summary>
    /// Moves files one at a time, in the order the sequence yields them, through
    /// MoveFileToDirectory17. An empty sequence does nothing, and because creation happens inside
    /// the per-file call, a missing target directory is then left uncreated.
    /// </summary>
    public static void MoveFilesToDirectory1(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            // There is no try/catch, so an exception for one file stops the loop. An IOException
            // is one example, raised when the name is already taken in the target. Files before it
            // stay moved and files after it are not attempted.
            MoveFileToDirectory17 (file, targetDirectory);
        }
    }
    /// <summary>
    /// Uses the same loop through MoveFileToDirectory44. A null files argument throws as soon as
    /// foreach asks for the enumerator, before any file or directory is touched.
    /// </summary>
    public static void MoveFilesToDirectory2(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory44 (file, targetDirectory);
        }
    }
    /// <summary>
    /// Delegates to MoveFileToDirectory13, which MoveFilesToDirectory29 also calls, so the two
    /// batch methods behave the same for the same input.
    /// </summary>
    public static void MoveFilesToDirectory3(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory13 (file, targetDirectory);
        }
    }
    /// <summary>
    /// Moves one file into targetDirectory and keeps only its name. A source of C:\a\b\report.txt
    /// with target D:\out ends up as D:\out\report.txt, so any subfolder structure above the file
    /// is flattened.
    /// </summary>
    public static void MoveFileToDirectory1(FileInfo file, DirectoryInfo targetDirectory) {
        // The existence check comes before the move because FileInfo.MoveTo does not create
        // missing destination folders; without this step it would throw
        // DirectoryNotFoundException. A null targetDirectory fails right here with
        // NullReferenceException.
        if (!targetDirectory.Exists) {
            // Create also builds any missing parent directories. If the directory already exists,
            // for instance because another process made it after the check, the call changes
            // nothing and does not fail.
            targetDirectory.Create ();
        }
        // Path.Combine never drops the directory part here, because file.Name is a bare name and
        // never a rooted path. It also adds exactly one separator whether or not FullName ends
        // with one. The single-argument MoveTo does not overwrite, so a same-named file already in
        // the target raises IOException.
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    /// <summary>
    /// file is only read after the directory step. A null file or a source that no longer exists
    /// therefore still causes the target directory to be created before MoveTo or file.Name throws.
    /// </summary>
    public static void MoveFileToDirectory2(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        // When a batch holds two files with the same Name from different source folders, the first
        // is moved and the second collides with it here.
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    /// <summary>
    /// The method returns nothing and reports success only by not throwing. A caller that needs the
    /// new location can read it from the FileInfo instance it passed in after a successful move.
    /// </summary>
    public static void MoveFileToDirectory3(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    /// <summary>
    /// Called by MoveFilesToDirectory21. The destination is rebuilt on every call from the
    /// directory's current FullName, so nothing is cached between files.
    /// </summary>
    public static void MoveFileToDirectory4(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    /// <summary>
    /// Has the same check-create-move order as the others. Swapping the steps would make the first
    /// file moved into a new directory fail.
    /// </summary>
    public static void MoveFileToDirectory5(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    /// <summary>
    /// Called by MoveFilesToDirectory33. Any exception from Create, such as when a regular file
    /// already occupies the target path, surfaces to the batch loop and ends it before any file
    /// moves.
    /// </summary>
    public static void MoveFileToDirectory6(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    /// <summary>
    /// Delegates to MoveFileToDirectory36. The sequence is enumerated only once, lazily, so a
    /// generator that yields FileInfo objects on demand is consumed while the moves happen.
    /// </summary>
    public static void MoveFilesToDirectory4(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory36 (file, targetDirectory);
        }
    }
    /// <summary>
    /// A file already inside targetDirectory resolves to its own path as the destination. The
    /// outcome then rests entirely on how MoveTo treats a same-path move.
    /// </summary>
    public static void MoveFileToDirectory7(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    /// <summary>
    /// Delegates to MoveFileToDirectory51, which is also the only single-file method it uses.
    /// </summary>
    public static void MoveFilesToDirectory5(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory51 (file, targetDirectory);
        }
    }
    /// <summary>
    /// Reached from both MoveFilesToDirectory12 and MoveFilesToDirectory14, so those two batches
    /// produce the same results.
    /// </summary>
    public static void MoveFileToDirectory8(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    /// <summary>
    /// Delegates to MoveFileToDirectory37. The same targetDirectory object is passed for every
    /// file, so after the first file the directory normally exists and only the move itself runs.
    /// </summary>
    public static void MoveFilesToDirectory6(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory37 (file, targetDirectory);
        }
    }
    /// <summary>
    /// Delegates to MoveFileToDirectory30. An exception partway through a batch leaves the target
    /// directory created even if no file reached it.
    /// </summary>
    public static void MoveFilesToDirectory7(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory30 (file, targetDirectory);
        }
    }
    /// <summary>
    /// Delegates to MoveFileToDirectory25. The order of results follows the order of the input
    /// sequence, not file names or sizes.
    /// </summary>
    public static void MoveFilesToDirectory8(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory25 (file, targetDirectory);
        }
    }
    /// <summary>
    /// Delegates to MoveFileToDirectory26, as MoveFilesToDirectory30 also does.
    /// </summary>
    public static void MoveFilesToDirectory9(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory26 (file, targetDirectory);
        }
    }
    /// <summary>
    /// Delegates to MoveFileToDirectory48. A null entry inside the sequence ends the batch at that
    /// position, after the target has been created.
    /// </summary>
    public static void MoveFilesToDirectory10(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory48 (file, targetDirectory);
        }
    }
    public static void MoveFileToDirectory9(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    /// <summary>
    /// Used by both MoveFilesToDirectory16 and MoveFilesToDirectory36.
    /// </summary>
    public static void MoveFileToDirectory10(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    public static void MoveFileToDirectory11(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    public static void MoveFileToDirectory12(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    public static void MoveFileToDirectory13(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    /// <summary>
    /// Shared by MoveFilesToDirectory11 and MoveFilesToDirectory25.
    /// </summary>
    public static void MoveFileToDirectory14(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    public static void MoveFileToDirectory15(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    public static void MoveFileToDirectory16(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    /// <summary>
    /// Target of MoveFilesToDirectory1. Like its siblings, it relies on the caller's DirectoryInfo
    /// describing the intended folder, because FullName is used exactly as given.
    /// </summary>
    public static void MoveFileToDirectory17(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    public static void MoveFileToDirectory18(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    /// <summary>
    /// Delegates to MoveFileToDirectory14. Three files where the second fails leave one moved, one
    /// in place, and one never examined.
    /// </summary>
    public static void MoveFilesToDirectory11(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory14 (file, targetDirectory);
        }
    }
    public static void MoveFilesToDirectory12(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory8 (file, targetDirectory);
        }
    }
    public static void MoveFileToDirectory19(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    /// <summary>
    /// Delegates to MoveFileToDirectory27. No destination name is ever renamed or suffixed, so
    /// collisions always surface as exceptions rather than being resolved.
    /// </summary>
    public static void MoveFilesToDirectory13(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory27 (file, targetDirectory);
        }
    }
    public static void MoveFileToDirectory20(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    public static void MoveFileToDirectory21(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    /// <summary>
    /// Delegates to MoveFileToDirectory8, the same single-file method as MoveFilesToDirectory12.
    /// </summary>
    public static void MoveFilesToDirectory14(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory8 (file, targetDirectory);
        }
    }
    public static void MoveFilesToDirectory15(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory16 (file, targetDirectory);
        }
    }
    public static void MoveFileToDirectory22(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    public static void MoveFileToDirectory23(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    public static void MoveFileToDirectory24(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    public static void MoveFileToDirectory25(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    public static void MoveFileToDirectory26(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    /// <summary>
    /// Delegates to MoveFileToDirectory10. It has no return value, so a caller cannot tell how many
    /// files were moved once an exception stops the batch.
    /// </summary>
    public static void MoveFilesToDirectory16(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory10 (file, targetDirectory);
        }
    }
    public static void MoveFileToDirectory27(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    public static void MoveFileToDirectory28(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    public static void MoveFileToDirectory29(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    /// <summary>
    /// Delegates to MoveFileToDirectory31. The sequence is read only while this loop runs and is
    /// not stored.
    /// </summary>
    public static void MoveFilesToDirectory17(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory31 (file, targetDirectory);
        }
    }
    public static void MoveFilesToDirectory18(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory43 (file, targetDirectory);
        }
    }
    public static void MoveFileToDirectory30(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    /// <summary>
    /// Delegates to MoveFileToDirectory41. A missing source file throws FileNotFoundException from
    /// MoveTo and ends the batch at that file.
    /// </summary>
    public static void MoveFilesToDirectory19(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory41 (file, targetDirectory);
        }
    }
    public static void MoveFileToDirectory31(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    public static void MoveFileToDirectory32(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    public static void MoveFileToDirectory33(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    /// <summary>
    /// Delegates to MoveFileToDirectory22.
    /// </summary>
    public static void MoveFilesToDirectory20(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory22 (file, targetDirectory);
        }
    }
    public static void MoveFilesToDirectory21(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory4 (file, targetDirectory);
        }
    }
    public static void MoveFileToDirectory34(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    /// <summary>
    /// Delegates to MoveFileToDirectory24.
    /// </summary>
    public static void MoveFilesToDirectory22(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory24 (file, targetDirectory);
        }
    }
    public static void MoveFileToDirectory35(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    /// <summary>
    /// Delegates to MoveFileToDirectory39.
    /// </summary>
    public static void MoveFilesToDirectory23(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory39 (file, targetDirectory);
        }
    }
    public static void MoveFileToDirectory36(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    /// <summary>
    /// Delegates to MoveFileToDirectory9.
    /// </summary>
    public static void MoveFilesToDirectory24(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory9 (file, targetDirectory);
        }
    }
    public static void MoveFileToDirectory37(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    public static void MoveFileToDirectory38(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    public static void MoveFileToDirectory39(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    public static void MoveFileToDirectory40(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    public static void MoveFilesToDirectory25(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory14 (file, targetDirectory);
        }
    }
    public static void MoveFileToDirectory41(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    public static void MoveFileToDirectory42(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    /// <summary>
    /// Delegates to MoveFileToDirectory50.
    /// </summary>
    public static void MoveFilesToDirectory26(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory50 (file, targetDirectory);
        }
    }
    public static void MoveFilesToDirectory27(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory19 (file, targetDirectory);
        }
    }
    public static void MoveFileToDirectory43(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    /// <summary>
    /// Delegates to MoveFileToDirectory15. Moving files one by one means there is no rollback of
    /// earlier moves when a later one fails.
    /// </summary>
    public static void MoveFilesToDirectory28(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory15 (file, targetDirectory);
        }
    }
    public static void MoveFilesToDirectory29(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory13 (file, targetDirectory);
        }
    }
    public static void MoveFileToDirectory44(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    public static void MoveFilesToDirectory30(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory26 (file, targetDirectory);
        }
    }
    public static void MoveFileToDirectory45(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    public static void MoveFileToDirectory46(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    public static void MoveFileToDirectory47(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    public static void MoveFileToDirectory48(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    /// <summary>
    /// Delegates to MoveFileToDirectory49.
    /// </summary>
    public static void MoveFilesToDirectory31(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory49 (file, targetDirectory);
        }
    }
    public static void MoveFileToDirectory49(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    public static void MoveFileToDirectory50(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    /// <summary>
    /// Delegates to MoveFileToDirectory28.
    /// </summary>
    public static void MoveFilesToDirectory32(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory28 (file, targetDirectory);
        }
    }
    public static void MoveFilesToDirectory33(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory6 (file, targetDirectory);
        }
    }
    /// <summary>
    /// Delegates to MoveFileToDirectory40.
    /// </summary>
    public static void MoveFilesToDirectory34(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory40 (file, targetDirectory);
        }
    }
    public static void MoveFileToDirectory51(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    public static void MoveFileToDirectory52(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    /// <summary>
    /// Delegates to MoveFileToDirectory35. Passing an empty sequence is a valid no-op that neither
    /// touches the file system nor throws.
    /// </summary>
    public static void MoveFilesToDirectory35(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory35 (file, targetDirectory);
        }
    }
    public static void MoveFilesToDirectory36(IEnumerable<FileInfo> files, DirectoryInfo targetDirectory) {
        foreach (var file in files) {
            MoveFileToDirectory10 (file, targetDirectory);
        }
    }
    public static void MoveFileToDirectory53(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
    /// <summary>
    /// Follows the same steps as every other single-file method: ensure the directory exists, then
    /// move the file under its own name. The file ends up in the target or an exception reports why
    /// it did not.
    /// </summary>
    public static void MoveFileToDirectory54(FileInfo file, DirectoryInfo targetDirectory) {
        if (!targetDirectory.Exists) {
            targetDirectory.Create ();
        }
        file.MoveTo (Path.Combine (targetDirectory.FullName, file.Name));
    }
}
