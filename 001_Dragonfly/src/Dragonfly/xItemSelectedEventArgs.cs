/*
 * Event data that carries the index of a selected item.
 */
using System;

namespace Dragonfly
{
  public class xItemSelectedEventArgs : EventArgs
  {
    public int ItemIndex;
    public xItemSelectedEventArgs(int index)
    {
      this.ItemIndex = index;
    }
  }
}
