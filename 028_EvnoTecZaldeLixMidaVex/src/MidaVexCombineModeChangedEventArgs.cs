/*
 * Carry the old and new combine mode for mode-change notifications. The changing variant adds a
 * Cancel flag, which starts false and can be set by a handler.
 */
using System;

namespace EvnoTec.ZaldeLix.MidaVex
{
    internal class MidaVexCombineModeChangedEventArgs : EventArgs
    {
        private MidaVexCombineMode m_oldMode;
        private MidaVexCombineMode m_newMode;
        public MidaVexCombineMode OldMode
        {
            get { return m_oldMode; }
        }

        public MidaVexCombineMode NewMode
        {
            get { return m_newMode; }
        }

        public MidaVexCombineModeChangedEventArgs(MidaVexCombineMode oldMode, MidaVexCombineMode newMode)
        {
            m_newMode = newMode;
            m_oldMode = oldMode;
        }
    }

    /// <summary>
    /// Because it derives from the changed arguments, it exposes the same OldMode and NewMode.
    /// </summary>
    internal class MidaVexCombineModeChangingEventArgs : MidaVexCombineModeChangedEventArgs
    {
        private bool m_bCancel;
        public bool Cancel
        {
            get { return m_bCancel; }
            set { m_bCancel = value; }
        }

        public MidaVexCombineModeChangingEventArgs(MidaVexCombineMode oldMode, MidaVexCombineMode newMode)
            : base(oldMode, newMode)
        {
            // A change proceeds unless some handler sets Cancel.
            m_bCancel = false;
        }
    }
}
