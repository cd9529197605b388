// Stand-in for the maker's SelsaRen.Common.UI progress pieces, written from this repository's
// callers over plain WinForms.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace SelsaRen.Common.UI
{
    public interface IProgressUpdate
    {
        void StartStep(int steps);
        void SetProgress(int progress);
        void ReportError(string error);
    }

    /// <summary>
    /// Work that an InlineProgress runs and shows.
    /// </summary>
    public interface IProgressInfo
    {
        IProgressUpdate ProgressUpdate { get; set; }
        List<string> InitializeSteps();
        bool StartWork();
        void CancelWork();
    }
}

namespace SelsaRen.Common.UI.Controls
{
    /// <summary>
    /// Shows the steps of an IProgressInfo with a progress bar and a Cancel button, and runs its
    /// work on a worker thread.
    /// </summary>
    public class InlineProgress : DevExpress.XtraEditors.XtraUserControl, IProgressUpdate
    {
        private readonly Label m_step = new Label { Dock = DockStyle.Top, AutoSize = true };
        private readonly ProgressBar m_bar = new ProgressBar { Dock = DockStyle.Top };
        private readonly Label m_error = new Label { Dock = DockStyle.Top, AutoSize = true, ForeColor = System.Drawing.Color.DarkRed };
        private readonly Button m_cancel = new Button { Text = "Cancel", Dock = DockStyle.Right };
        private IProgressInfo m_info;

        public InlineProgress()
        {
            Controls.Add(m_error);
            Controls.Add(m_bar);
            Controls.Add(m_step);
            Controls.Add(m_cancel);
            m_cancel.Click += delegate { m_info?.CancelWork(); };
        }

        public event Action OnProgressUpdate;
        public event Action<bool> OnFinish;

        /// <summary>
        /// Runs the work; with runAsync the work runs on a worker thread and OnFinish comes back
        /// on this control's thread.
        /// </summary>
        public void StartProcessing(IProgressInfo info, bool runAsync)
        {
            m_info = info;
            m_info.ProgressUpdate = this;
            m_step.Text = string.Join(Environment.NewLine, info.InitializeSteps());
            m_error.Text = "";
            m_bar.Value = 0;
            m_cancel.Enabled = true;
            if (!runAsync)
            {
                Finish(Work());
                return;
            }
            ThreadPool.QueueUserWorkItem(delegate
            {
                bool result = Work();
                BeginInvoke((Action)(() => Finish(result)));
            });
        }

        public void StartStep(int steps)
        {
            OnUi(() => { m_bar.Maximum = Math.Max(steps, 1); m_bar.Value = 0; });
        }

        public void SetProgress(int progress)
        {
            OnUi(() =>
            {
                m_bar.Value = Math.Max(m_bar.Minimum, Math.Min(progress, m_bar.Maximum));
                OnProgressUpdate?.Invoke();
            });
        }

        public void ReportError(string error)
        {
            OnUi(() => m_error.Text = error);
        }

        private bool Work()
        {
            try
            {
                return m_info.StartWork();
            }
            catch (Exception e)
            {
                ReportError(e.Message);
                return false;
            }
        }

        private void Finish(bool result)
        {
            m_cancel.Enabled = false;
            OnFinish?.Invoke(result);
        }

        private void OnUi(Action action)
        {
            if (InvokeRequired)
                BeginInvoke(action);
            else
                action();
        }
    }
}
