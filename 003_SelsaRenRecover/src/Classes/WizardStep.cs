using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using SelsaRen.Common.ExcelExport;
using SelsaRen.Common.Logging;
using SelsaRen.Common.Metadata;
using SelsaRen.Common.Misc;
using SelsaRen.Common.Scripting;
using SelsaRen.Common.StringManipulation;
using SelsaRen.Common.UI;
using SelsaRen.Common.UI.Controls;
using SelsaRen.Common.UI.Forms;
using SelsaRen.Common.UI.Progress;
using SelsaRen.Log.Export;
using SelsaRen.Log.Filters;
using SelsaRen.Log.Objects;
using SelsaRen.Log.Session;
using SelsaRen.Recover.UI;
using DevExpress.XtraTab;
using SelsaRen.Base.Entities;
using SelsaRen.Base.Filters;
using SelsaRen.Base.GlobalOperations;
using SelsaRen.Exceptions;
using SelsaRen.Backup;
using SelsaRen.Recover.ExceptionReport;
using SelsaRen.Recover.Exports;

namespace SelsaRen.Recover.Classes
{
    #region General functions and enums

    /// <summary>
    /// Members take values 0 to 8 in declaration order. Inserting or reordering a step changes the
    /// number of every step after it.
    /// </summary>
    [Serializable]
    public enum WizardStep
    {
        Login,
        AdditionalSources,
        Datasources,
        TimeRange,
        TableSelection,
        OutputFile,
        RecoveryAction,
        StructureDataPrompt,
        RecoveryResults
    }

    #endregion
}
