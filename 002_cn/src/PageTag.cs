/*
 * Defines the fixed set of page identifiers as static instances of a heritable enum, each pairing
 * a name with a category string. The categories used are layouts, status, dialogs and pages. Code
 * elsewhere passes these instances instead of raw strings, as RegisterPage does when it shows the
 * main page.
 */
using UnityEngine;

public class PageTag : HeritableEnum.HEnum
{
	/// <summary>
	/// Protected, so tags can only be created in this class or a subclass.
	/// </summary>
	protected PageTag (string name, string type) : base (name, type) { }

	public static PageTag TableViewLayout = new PageTag ("TableViewLayout", "layouts");
	public static PageTag LoadingCenter = new PageTag ("LoadingCenter", "status");
	public static PageTag LoadingFooter = new PageTag ("LoadingFooter", "status");
	public static PageTag StatusView = new PageTag ("StatusView", "status");

	public static PageTag SnapDialog = new PageTag ("SnapDialog", "dialogs");
	public static PageTag RecDialog = new PageTag ("RecDialog", "dialogs");
	public static PageTag MessageDialog = new PageTag ("MessageDialog", "dialogs");
	public static PageTag ConfirmDialog = new PageTag ("ConfirmDialog", "dialogs");

	public static PageTag WebPage = new PageTag ("WebPage", "pages");
	public static PageTag LoginPage = new PageTag ("LoginPage", "pages");
	public static PageTag RegisterPage = new PageTag ("RegisterPage", "pages");
	public static PageTag RecoveryPage = new PageTag ("RecoveryPage", "pages");
	public static PageTag RecoveryNextPage  = new PageTag ("RecoveryNextPage", "pages");

	public static PageTag ModelViewerPage = new PageTag ("ModelViewerPage", "pages");
	public static PageTag ScanViewerPage = new PageTag ("ScanViewerPage", "pages");
	public static PageTag DiyViewerPage = new PageTag ("DiyViewerPage", "pages");

	public static PageTag StartAdvPage = new PageTag ("StartAdvPage", "pages");
}
