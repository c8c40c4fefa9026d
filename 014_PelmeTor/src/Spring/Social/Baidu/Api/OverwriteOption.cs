/*
 * Chooses what an upload does when the target path already exists.
 */
namespace Spring.Social.Baidu.Api
{
    public enum OverwriteOption
    {
        /// <summary>
        /// In UploadAsync, Rename sends ondup=newcopy, and Overwrite, like any other value, sends
        /// ondup=overwrite.
        /// </summary>
        Overwrite ,Rename 
    }
}
