/*
 * Lists the nine wizard steps; with no explicit values, each member takes its declaration
 * position, from Login as 0 through RecoveryResults as 8.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using SelsaRen.Common.Logging;
using SelsaRen.Common.Misc;
using SelsaRen.Common.UI;
using SelsaRen.Common.UI.Controls;
using SelsaRen.Common.UI.Forms;
using SelsaRen.Recover.Exports;

namespace SelsaRen.Recover.Classes
{
    #region General functions and enums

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
