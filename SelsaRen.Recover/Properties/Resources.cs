using System.Drawing;

namespace SelsaRen.Recover.Properties
{
    /// <summary>
    /// The program's images: its art is not part of this repository, so each is a blank
    /// placeholder of the size its name gives.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// A getter, not a stored field: each read builds a new Bitmap. Two reads are never the
        /// same object, and the caller owns and disposes each one.
        /// </summary>
        public static Bitmap About { get { return new Bitmap(32, 32); } }
        public static Bitmap Activation { get { return new Bitmap(32, 32); } }
        /// <summary>
        /// Names ending in _small are 16×16, _medium 24×24, and those without a size suffix 32×32.
        /// </summary>
        public static Bitmap Backupsets_small { get { return new Bitmap(16, 16); } }
        public static Bitmap Contact_Us { get { return new Bitmap(32, 32); } }
        public static Bitmap Database_Add_small { get { return new Bitmap(16, 16); } }
        public static Bitmap Database_Backup { get { return new Bitmap(32, 32); } }
        public static Bitmap Database_Details { get { return new Bitmap(32, 32); } }
        public static Bitmap Database_Search { get { return new Bitmap(32, 32); } }
        public static Bitmap Database_Snapshot_small { get { return new Bitmap(16, 16); } }
        public static Bitmap Delete_small { get { return new Bitmap(16, 16); } }
        public static Bitmap Folder_Add_small { get { return new Bitmap(16, 16); } }
        public static Bitmap Folder_Open { get { return new Bitmap(32, 32); } }
        public static Bitmap Folder_Open_medium { get { return new Bitmap(24, 24); } }
        public static Bitmap Help { get { return new Bitmap(32, 32); } }
        /// <summary>
        /// Inside this class the name Image means this property, so System.Drawing.Image must be
        /// written in full here.
        /// </summary>
        public static Bitmap Image { get { return new Bitmap(32, 32); } }
        public static Bitmap Image_Permission { get { return new Bitmap(32, 32); } }
        public static Bitmap Image_Tick { get { return new Bitmap(32, 32); } }
        public static Bitmap Log_File_Detached_small { get { return new Bitmap(16, 16); } }
        public static Bitmap Log_File_small { get { return new Bitmap(16, 16); } }
        public static Bitmap Product_Page { get { return new Bitmap(32, 32); } }
        public static Bitmap Script_medium { get { return new Bitmap(24, 24); } }
        public static Bitmap Send_Logs { get { return new Bitmap(32, 32); } }
        public static Bitmap Stop_small { get { return new Bitmap(16, 16); } }
        public static Bitmap Support_Center { get { return new Bitmap(32, 32); } }
        public static Bitmap ToolTip { get { return new Bitmap(32, 32); } }
        public static Bitmap Tools { get { return new Bitmap(32, 32); } }
        public static Bitmap Update { get { return new Bitmap(32, 32); } }
        public static Bitmap Warning_medium { get { return new Bitmap(24, 24); } }
        public static Bitmap Warning_small { get { return new Bitmap(16, 16); } }
        public static Bitmap dbTable { get { return new Bitmap(32, 32); } }
        public static Bitmap dbTable_Delete { get { return new Bitmap(32, 32); } }
        public static Bitmap dbTable_Details { get { return new Bitmap(32, 32); } }
        public static Bitmap dbTable_Error { get { return new Bitmap(32, 32); } }
        public static Bitmap dbTable_Permission { get { return new Bitmap(32, 32); } }
    }
}
