/*
 * Lists path bases using Xcode sourceTree names; ABSOLUTE is 0, the default.
 */
namespace Openrec.XCodeEditor
{
	public enum TreeEnum
	{
		ABSOLUTE,
		GROUP,
		BUILT_PRODUCTS_DIR,
		DEVELOPER_DIR,
		SDKROOT,
		SOURCE_ROOT
	}
}
