/*
 * Carries export progress, meaning the current file name and its position among the total, plus a
 * cancel flag, and Reset restores the empty defaults.
 */
using System;

namespace EvnoTec.ZaldeLix.MidaVex
{
  public class MidaVexProgressEventArgs : EventArgs
  {
    public string FileName;
    public int TotalFileNum;
    public int CurFileNum;
    public bool CancelExport;

    public MidaVexProgressEventArgs() => this.Reset();

    public void Reset()
    {
      this.FileName = "";
      this.TotalFileNum = 0;
      this.CurFileNum = 0;
      this.CancelExport = false;
    }
  }
}
