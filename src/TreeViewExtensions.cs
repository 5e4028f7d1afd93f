/*
 * Hides one TreeView node's checkbox by sending TVM_SETITEM with a native-layout item struct whose
 * state-image bits are cleared.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace WLMConverterWizard
{
  public static class TreeViewExtensions
  {
    [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
    private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wp, ref TreeViewItem lp);

    /// <summary>
    /// TVIF_STATE tells the control to apply only State under StateMask.
    /// </summary>
    private const int TVIF_STATE = 8;
    /// <summary>
    /// 61440 is 0xF000, bits 12–15, which hold the state image index. A State of 0 selects index 0,
    /// meaning no image, so no checkbox.
    /// </summary>
    private const int TVIS_STATEIMAGEMASK = 61440;
    private const int TV_FIRST = 4352;
    /// <summary>
    /// 4415 equals TV_FIRST (0x1100) plus 63.
    /// </summary>
    private const int TVM_SETITEM = 4415;

    public static void HideCheckBox(this TreeNode node)
    {
      TreeViewItem tvi = new TreeViewItem
      {
        ItemHandle = node.Handle,
        Mask = TVIF_STATE,
        StateMask = TVIS_STATEIMAGEMASK,
        State = 0
      };
      // The node must already belong to a TreeView with a created handle.
      SendMessage(node.TreeView.Handle, TVM_SETITEM, IntPtr.Zero, ref tvi);
    }

    #region Nested type: TreeViewItem

    /// <summary>
    /// Field order and packing must match the native item struct, because it is marshaled by
    /// reference field for field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 8)]
    private struct TreeViewItem
    {
      public int Mask;
      public IntPtr ItemHandle;
      public int State;
      public int StateMask;
      [MarshalAs(UnmanagedType.LPTStr)] public string Text;
      public int TextMaxLength;
      public int Image;
      public int SelectedImage;
      public int ChildCount;
      public IntPtr Param;
    }

    #endregion
  }
}
