/*
 * Specializes MeasureBscan so crack measurements live in FileHelper's crack folder, named by Name
 * or by DEFAULT_NAME when IsDefault is set. EnsureFolder is overridden to create that folder.
 * Static helpers delete one measurement by name or remove the whole temporary folder with all its
 * contents.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;

using CoreLibrary.Utils;

using Jalbetor.Utils;

namespace Jalbetor.Classes
{
    [DataContract]
    public class MeasureCrack : MeasureBscan
    {
        #region Constants

        public static readonly string DEFAULT_PATH = FileHelper.GetCrackPath("tmp");

        #endregion

        #region Properties

        public override String FilePath => FileHelper.GetCrackPath(IsDefault ? DEFAULT_NAME : Name);

        #endregion

        #region Methods

        protected override void EnsureFolder()
        {
            FileHelper.CreateCrackFolder();
        }

        public static void DeleteByName(string name)
        {
            // A throwaway instance is built only to reach the name-based FilePath and the
            // inherited Delete.
            new MeasureCrack() { Name = name }.Delete();
        }

        public static void DeleteDefault()
        {
            string dfFolder = DEFAULT_PATH;
            if (Directory.Exists(dfFolder))
                Directory.Delete(dfFolder, true);
        }

        #endregion
    }
}
