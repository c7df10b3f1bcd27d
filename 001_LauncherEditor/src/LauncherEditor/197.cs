/*
 * Declares three enums for the editor's interface languages, the server regions, and the kinds of
 * element a launcher layout can hold. Members take default values, counting up from zero in the
 * order written, so inserting a member shifts every later value.
 */
namespace LauncherEditor
{
	public enum EditorLanguage
	{
		English,
		Vietnamese,
		Chinese
	}
	public enum EditorServer
	{
		Vietnam,
		China,
		International
	}
	public enum LauncherElementType
	{
		Background,
		Logo,
		Image,
		Text,
		Button,
		ButtonGroup,
		Input,
		Progress,
		Sound,
		Website,
		Label,
		Group,
		ServerButton,
		Sakura,
		Noise,
		Snow,
		ListView,
		TextBox,
		ComboBox,
		Panel,
		MenuButton,
		ModButton,
		LinkButton,
		Icon,
		ProgressBar,
		Checkbox,
		TitleLines,
		NewsPanel,
		PlayButton,
		CircleButton,
		LocalizedText,
		RichText,
		TextPanel,
		ToggleButton,
		Video,
		Gif,
		ImageButton,
		ProgressSegment
	}
}
