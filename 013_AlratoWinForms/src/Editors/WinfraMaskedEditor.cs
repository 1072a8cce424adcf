/*
 * Extends the Infragistics masked edit control so it takes part in dirty detection. The
 * constructor hooks the control's own ValueChanged event, and each value change raises Dirty with
 * a true flag to any subscribers. Dirty detection for children is fixed off.
 */
using System;
using Infragistics.Win.UltraWinMaskedEdit;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Alrato.WinForms.Editors
{
    public class WinfraMaskedEditor : UltraMaskedEdit, IDirtyDetection
    {
        public WinfraMaskedEditor() : base()
        {
            // Hooked in the constructor so that every value change after construction reaches
            // Dirty subscribers.
            this.ValueChanged += new EventHandler(WinfraMaskedEditor_ValueChanged);
        }

        private bool enableDirtyDetection = true;
        [DefaultValue(true)]
        public bool EnableDirtyDetection
        {
            get
            {
                return enableDirtyDetection;
            }
            set
            {
                enableDirtyDetection = value;
            }
        }

        /// <summary>
        /// Read-only and always false, so this editor offers no dirty tracking for children.
        /// </summary>
        [DefaultValue(false)]
        public bool EnableDirtyDetectionForChildren
        {
            get
            {
                return false;
            }
        }

        private DirtyEventHandler dirty;
        public event DirtyEventHandler Dirty
        {
            // Synchronized accessors lock the instance while the delegate is combined or removed,
            // so concurrent subscriptions are not lost.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                dirty += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                dirty -= value;
            }
        }

        #region Event handling

        private void WinfraMaskedEditor_ValueChanged(object sender, EventArgs e)
        {
            // The delegate field is null while nobody has subscribed, so raising is skipped then.
            if (dirty != null)
                dirty(this, new DirtyEventArgs(true));
        }

        #endregion
    }
}
