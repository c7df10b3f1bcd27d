/*
 * Bundles the owning window, the element kind and the add-data dialog's controls into one object
 * passed to each IEditorLayout handler's CollectControls. Each handler picks the controls it shows
 * from here, such as ServerComboBox, LinkTextBox or the window title and content boxes, and
 * reaches settings through Owner. Every field is readonly and exposed only through a getter, so
 * which controls the context holds is fixed once it is built. The controls themselves can still be
 * changed through those references.
 */
using LauncherEditor;
using System.Windows.Controls;

namespace LauncherSupport
{
	internal sealed class AddDataDialogContext
	{
		private readonly MainWindow owner;

		private readonly string elementKind;

		private readonly ComboBox actionComboBox;

		private readonly TextBox linkTextBox;

		private readonly TextBox secondaryTextBox;

		private readonly TextBox tertiaryTextBox;

		private readonly TextBox windowTitleTextBox;

		private readonly TextBox windowContentTextBox;

		private readonly ComboBox serverComboBox;

		private readonly CheckBox firstOption;

		private readonly CheckBox secondOption;

		private readonly CheckBox thirdOption;

		private readonly CheckBox fourthOption;

		public MainWindow Owner
		{
			get { return owner; }
		}

		public string ElementKind
		{
			get { return elementKind; }
		}

		public ComboBox ActionComboBox
		{
			get { return actionComboBox; }
		}

		public TextBox LinkTextBox
		{
			get { return linkTextBox; }
		}

		public TextBox SecondaryTextBox
		{
			get { return secondaryTextBox; }
		}

		public TextBox TertiaryTextBox
		{
			get { return tertiaryTextBox; }
		}

		public TextBox WindowTitleTextBox
		{
			get { return windowTitleTextBox; }
		}

		public TextBox WindowContentTextBox
		{
			get { return windowContentTextBox; }
		}

		public ComboBox ServerComboBox
		{
			get { return serverComboBox; }
		}

		public CheckBox FirstOption
		{
			get { return firstOption; }
		}

		public CheckBox SecondOption
		{
			get { return secondOption; }
		}

		public CheckBox ThirdOption
		{
			get { return thirdOption; }
		}

		public CheckBox FourthOption
		{
			get { return fourthOption; }
		}

		/// <summary>
		/// Stores each argument exactly as given, with no null checks, so any property whose
		/// argument was null returns null.
		/// </summary>
		public AddDataDialogContext(MainWindow owner, string elementKind, ComboBox actionComboBox, TextBox linkTextBox, TextBox secondaryTextBox, TextBox tertiaryTextBox, TextBox windowTitleTextBox, TextBox windowContentTextBox, ComboBox serverComboBox, CheckBox firstOption, CheckBox secondOption, CheckBox thirdOption, CheckBox fourthOption)
		{
			this.owner = owner;
			this.elementKind = elementKind;
			this.actionComboBox = actionComboBox;
			this.linkTextBox = linkTextBox;
			this.secondaryTextBox = secondaryTextBox;
			this.tertiaryTextBox = tertiaryTextBox;
			this.windowTitleTextBox = windowTitleTextBox;
			this.windowContentTextBox = windowContentTextBox;
			this.serverComboBox = serverComboBox;
			this.firstOption = firstOption;
			this.secondOption = secondOption;
			this.thirdOption = thirdOption;
			this.fourthOption = fourthOption;
		}
	}
}
