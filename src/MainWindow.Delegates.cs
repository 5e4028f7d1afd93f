/*
 * Declares the delegate signatures MainWindow uses for tree filling, detail and status updates,
 * progress and count changes, screen switching, path selection, cancellation and closing.
 */
using System.Windows.Forms;

namespace WLMConverterWizard
{
	public partial class MainWindow : Form
	{
		/// <summary>
		/// The two int parameters are image indexes, passed alongside the node and its source
		/// string.
		/// </summary>
		public delegate void Add(TreeNode treeNodes, string strSource, int iImage, int yImage);

        public delegate void _FillTree();

		private delegate void RefreshHandler();

		private delegate void DetailUpdateDelegate(string strData, bool blHide);

		private delegate void ClosingHandler();

		private delegate void ConversionStarter();

		private delegate void ResetControlsHandler();

		private delegate void PathSelectedHandler(string strPath);

		private delegate void ScreenChangedHandler(int iScreenNo);

		private delegate void StatusUpdateDelegate(int Total);

		private delegate void CancelHandler();

		private delegate void ProgressHandler(int Total);

		private delegate void CountChangedHandler(int Total);

		private delegate void ExpandTreeDelegate();
	}
}
