namespace IXVEVO.CommonTools.CSI
{
    /// <summary>
    /// Copies and deletes files and folders, answering whether it succeeded.
    /// </summary>
    public interface IFileManipulator
    {
        bool Copy(string sourceFile, string toFile);
        bool Copy(string sourceDir, string toDir, string include);
        bool DeleteFile(string file);
        bool DeleteDir(string dir, bool throwOnError);
        bool DeleteDirIfEmpty(string dir);
        bool Exists(string file);
    }
}
