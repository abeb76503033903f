/*
 * Walks the program's wizard from start to finish against the fixture's disk image, one job per
 * test: the language prompt on first start, error logging, the registration text, the drive tree,
 * scanning, filtering and ticking results, choosing a target folder, and recovery. Every test
 * shares one WizardFixture, so its disk image, settings folder and registered file type are the
 * same throughout. A Ui or Wizard instance answers the message boxes and records their captions,
 * and many assertions check that caption list. Tests that change the environment put it back so
 * later tests still find both disks.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CommonLibrary.BaseClasses;
using CommonLibrary.Components;
using CommonLibrary.Components.Steps;
using FileRecovery;
using FileRecovery.Classes;
using FileRecovery.Components.DriveMap;
using Xunit;

/// <summary>
/// Each job of the wizard, walked through MainForm as Program builds it.
/// </summary>
public class WizardTests : IClassFixture<WizardFixture>
{
	readonly WizardFixture disk;

	public WizardTests(WizardFixture disk)
	{
		this.disk = disk;
	}

	/// <summary>
	/// Program.Main is not public, so it is called by reflection; the tests depend on the call
	/// returning once its main form has been closed.
	/// </summary>
	static void RunProgram()
	{
		typeof(MainForm).Assembly.GetType("FileRecovery.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
	}

	[Fact]
	public void FirstStartAsksForTheLanguageOnceThenOpensTheWelcomeStep()
	{
		// With FirstStart set, the first run shows the language form; Ui clicks its OK button and
		// records the caption "Language". The second run must not ask again, because the first run
		// saved FirstStart as false.
		BaseSettings<FileRecovery.Settings>.GetSettings().FirstStart = true;
		using (var ui = new Ui())
		{
			var seen = new System.Collections.Generic.List<string>();
			ui.OnForm = form =>
			{
				// OnForm is called for every open form on each timer tick, so the Visible check
				// keeps a form that is not shown yet from being read or closed.
				if (form is MainForm && form.Visible)
				{
					seen.Add(Ui.All(form).OfType<ucStep>().First().GetType().Name);
					form.Close();
				}
			};
			RunProgram();
			RunProgram();
			Assert.Equal(new[] { "Language" }, ui.Captions);
			Assert.Equal(new[] { "ucWelcomeStep", "ucWelcomeStep" }, seen);
			Assert.Contains("<FirstStart>false</FirstStart>", File.ReadAllText(disk.ConfigFile("Settings.xml")));
		}
	}

	[Fact]
	public void AnUnhandledErrorIsLoggedAndShown()
	{
		using (var ui = new Ui())
		{
			// hooked adds the Paint handler only once, and thrown makes only the first paint
			// throw, so later repaints do not raise the error again.
			bool hooked = false, thrown = false;
			ui.OnForm = form =>
			{
				if (form is MainForm && form.Visible && !hooked)
				{
					// Painting goes through the message loop, as a user's error would.
					hooked = true;
					form.Paint += (s, e) =>
					{
						if (!thrown && (thrown = true))
							throw new InvalidOperationException("a test error");
					};
					form.Invalidate();
				}
				else if (form is MainForm && ui.Captions.Contains("Error"))
					form.Close();
			};
			RunProgram();
			Assert.Contains("Error", ui.Captions);
			Assert.Contains("a test error", File.ReadAllText(disk.ConfigFile("log.txt")));
		}
	}

	[Fact]
	public void RegistrationStepTellsTheTrialAndThePrice()
	{
		using (var wizard = new Wizard())
		{
			// One Next leads from the welcome step to registration; "10 files" and the price are
			// the values the Wizard constructor sets.
			wizard.Next();
			Assert.IsType<ucRegistrationStep>(wizard.Step);
			var text = string.Join(" ", Ui.All(wizard.Step).OfType<Label>().Select(l => l.Text));
			Assert.Contains("unregistered", text);
			Assert.Contains("10 files", text);
			Assert.Contains("$ 19.95", text);
		}
	}

	[Fact]
	public void DrivesStepShowsDisksPartitionsAndLogicalDrives()
	{
		using (var wizard = new Wizard())
		{
			wizard.ToDrives();
			var tree = wizard.Find<TreeView>("tvDrives");
			// Each disk is followed by its partitions, and each partition by its logical drive.
			// The NTFS drive D: has an empty label, so it shows two spaces. nofs.img's partition
			// has no file system and so no drive node. For sizes, 131072 sectors of 512 bytes make
			// 64 MB, and 20 MB less the 1 MB before sector 2048 leaves 19 MB.
			Assert.Equal(new[] { "disk.img (150 MB)", "Disk #0, Partition #0 (64 MB)", "C: FATTHIRTY (64 MB)", "Disk #0, Partition #1 (16 MB)", "D:  (16 MB)",
				"Disk #0, Partition #2 (64 MB)", "E: FATSIXTEEN (64 MB)", "nofs.img (20 MB)", "Disk #1, Partition #0 (19 MB)" }, Wizard.Nodes(tree.Nodes).Select(n => n.Text));
			Assert.True(wizard.NextEnabled);

			var logical = Wizard.Nodes(tree.Nodes).First(n => n.Text.StartsWith("E:"));
			tree.SelectedNode = logical;
			Assert.Same(logical.Tag, wizard.Find<PropertyGrid>().SelectedObject);
			Assert.Same(logical.Tag, wizard.Find<ucDriveMap>().SelectedElement);
			Assert.Equal("FAT", ((LogicalDrive)logical.Tag).FileSystem);

			// F5 rebuilds the tree with new node objects and selects the first node.
			Ui.Raise(tree, "OnKeyUp", new KeyEventArgs(Keys.F5));
			Assert.NotSame(logical, Wizard.Nodes(tree.Nodes).First(n => n.Text.StartsWith("E:")));
			Assert.Same(tree.Nodes[0], tree.SelectedNode);
		}
	}

	[Fact]
	public void DrivesStepKeepsNextOffWithoutDrives()
	{
		string disks = Environment.GetEnvironmentVariable("FILERECOVERY_DISKS");
		// An empty disk list leaves the tree empty; the finally block restores the list for the
		// other tests.
		Environment.SetEnvironmentVariable("FILERECOVERY_DISKS", "");
		try
		{
			using (var wizard = new Wizard())
			{
				wizard.ToDrives();
				Assert.Empty(wizard.Find<TreeView>("tvDrives").Nodes);
				Assert.False(wizard.NextEnabled);
			}
		}
		finally
		{
			Environment.SetEnvironmentVariable("FILERECOVERY_DISKS", disks);
		}
	}

	[Fact]
	public void ScanHandsTheDeletedFilesOnOrGoesBackWithAMessage()
	{
		using (var wizard = new Wizard())
		{
			wizard.ToDrives();
			// A disk without a file system sends the wizard back to the drives step after one
			// message box.
			wizard.Scan("nofs.img");
			Assert.Equal("ucSystemDrivesStep", wizard.Step.GetType().Name);
			Assert.Single(wizard.Captions);

			wizard.Scan("disk.img");
			Assert.Equal("ucFastScanResultStep", wizard.Step.GetType().Name);
			// There are 9 deleted files on each FAT volume (one long name, the Docs report, inside
			// x, five notes and notes.md) plus 4 on NTFS: 9 + 9 + 4 = 22.
			Assert.Equal("All FileTypes (22)", wizard.Find<TreeView>("tvFilter").Nodes[0].Text);
		}
	}

	[Fact]
	public void FileTypesComeFromTheRegistry()
	{
		using (var wizard = new Wizard())
		{
			wizard.ToDrives();
			wizard.Scan("C:");
			// The five note_*.frdoc files on C: get their category from the PerceivedType the
			// fixture registered, and column 3 shows the type's description.
			Assert.Contains("Document (5)", Wizard.Nodes(wizard.Find<TreeView>("tvFilter").Nodes).Select(n => n.Text));
			var list = wizard.Find<ListView>("lvSubElements");
			Assert.Contains("Recovery test document", Enumerable.Range(0, list.VirtualListSize).Select(i => list.Items[i].SubItems[3].Text));
		}
	}

	[Fact]
	public void ResultsAreSortedFilteredAndTicked()
	{
		using (var wizard = new Wizard())
		{
			wizard.ToDrives();
			wizard.Scan("disk.img");
			var list = wizard.Find<ListView>("lvSubElements");
			var label = wizard.Find<Label>("lblChecked");
			Func<int, string> name = i => list.Items[i].Text;
			Assert.False(wizard.NextEnabled);

			// The first click on the name column sorts ascending and the second click reverses the
			// order.
			Ui.Raise(list, "OnColumnClick", new ColumnClickEventArgs(0));
			Assert.Equal("_OTES.MD", name(0));
			Ui.Raise(list, "OnColumnClick", new ColumnClickEventArgs(0));
			Assert.Equal("report in docs.txt", name(0));

			var row = list.Items[0].Bounds;
			// A left mouse-up near the left edge of the first row ticks it: 5000 bytes / 1024 =
			// 4.88 KB; two such files give 10000 / 1024 = 9.77 KB.
			Ui.Raise(list, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5, row.Top + 2, 0));
			Assert.Equal("Checked: 1 [4.88 KB]", label.Text);
			Assert.True(wizard.NextEnabled);
			list.Items[1].Selected = true;
			Ui.Raise(list, "OnKeyUp", new KeyEventArgs(Keys.Space));
			Assert.Equal("Checked: 2 [9.77 KB]", label.Text);

			var filter = wizard.Find<TreeView>("tvFilter");
			// The ten .frdoc files, five from each FAT volume, are listed. Check all adds 10 ×
			// 3000 bytes to the earlier 10000, and 40000 / 1024 = 39.06 KB. Uncheck all clears
			// only the listed files, so the two earlier ticks remain.
			filter.SelectedNode = Wizard.Nodes(filter.Nodes).First(n => n.Text == "Document (10)");
			Assert.Equal(10, list.VirtualListSize);
			var tools = wizard.Find<ToolStrip>("toolStrip1");
			tools.Items["btnToolCheckAll"].PerformClick();
			Assert.Equal("Checked: 12 [39.06 KB]", label.Text);
			tools.Items["btnToolUncheckAll"].PerformClick();
			Assert.Equal("Checked: 2 [9.77 KB]", label.Text);
			Ui.Raise(wizard.Find<ucLinkLabel>("llResetCheckStats"), "OnClick", EventArgs.Empty);
			Assert.Equal("Checked: 0 [0 B]", label.Text);
			Assert.False(wizard.NextEnabled);

			wizard.Back();
			Assert.Equal("ucSystemDrivesStep", wizard.Step.GetType().Name);
		}
	}

	[Fact]
	public void TargetFolderStepRefusesAnEmptyFolder()
	{
		using (var wizard = new Wizard())
		{
			wizard.ToDrives();
			wizard.Scan("C:");
			wizard.Find<ToolStrip>("toolStrip1").Items["btnToolCheckAll"].PerformClick();
			wizard.Next();
			var step = Assert.IsType<ucTargetFolderStep>(wizard.Step);
			Assert.Equal(System.Drawing.Color.LightPink, step.ucBufferedPanel2.BackColor);
			Assert.StartsWith("Warning", step.lblHint.Text);
			var folder = wizard.Find<TextBox>();
			// Text of only spaces counts as an empty folder and keeps Next disabled.
			folder.Text = "  ";
			Assert.False(wizard.NextEnabled);
			folder.Text = disk.Folder;
			Assert.True(wizard.NextEnabled);
		}
	}

	[Fact]
	public void RecoveryWritesTheTickedFilesUntilTheTrialStopsThenStartsOver()
	{
		string target = Path.Combine(disk.Folder, "recovered");
		Directory.CreateDirectory(Path.Combine(target, "Docs"));
		// The existing file makes recovery write "(1)_report in docs.txt" next to it instead of
		// overwriting it.
		File.WriteAllText(Path.Combine(target, "Docs", "report in docs.txt"), "there already");
		using (var wizard = new Wizard())
		{
			var welcome = wizard.Step;
			wizard.ToDrives();
			wizard.Scan("disk.img");
			wizard.Find<ToolStrip>("toolStrip1").Items["btnToolCheckAll"].PerformClick();
			wizard.Next();
			wizard.Find<TextBox>().Text = target;
			wizard.Find<CheckBox>().Checked = true;
			wizard.Next();
			Assert.Contains(target, File.ReadAllText(disk.ConfigFile("TargetFolderSettings.xml")));
			Ui.Pump(() => wizard.Step is ucFinishStep);

			Assert.Equal(new[] { "Trial version" }, wizard.Captions);
			// That is 10 files recovered before the trial limit stops recovery and shows "Trial
			// version", plus the file that was already there.
			Assert.Equal(11, Directory.GetFiles(target, "*", SearchOption.AllDirectories).Length);
			Assert.True(File.Exists(Path.Combine(target, "Docs", "(1)_report in docs.txt")));
			Assert.Equal(target, ((ucFinishStep)wizard.Step).TargetFolder);

			// The finish step's link starts over with a new welcome step object.
			Ui.Raise(wizard.Find<ucLinkLabel>(), "OnClick", EventArgs.Empty);
			Assert.IsType<ucWelcomeStep>(wizard.Step);
			Assert.NotSame(welcome, wizard.Step);
		}
	}

	[Fact]
	public void RecoveryThatFailsSaysSoAndGoesBackToTheTargetFolder()
	{
		// A folder in the target that has the file's name: the file can't be written there.
		string target = Path.Combine(disk.Folder, "blocked");
		// D: is the NTFS drive. The folder takes the recovered file's path, so the write fails;
		// the test expects an "Error" box and a return to the target folder step.
		Directory.CreateDirectory(Path.Combine(target, "deleted long name.bin"));
		using (var wizard = new Wizard())
		{
			wizard.ToDrives();
			wizard.Scan("D:");
			var list = wizard.Find<ListView>("lvSubElements");
			list.Items[Enumerable.Range(0, list.VirtualListSize).First(i => list.Items[i].Text == "deleted long name.bin")].Selected = true;
			Ui.Raise(list, "OnKeyUp", new KeyEventArgs(Keys.Space));
			wizard.Next();
			wizard.Find<TextBox>().Text = target;
			wizard.Next();
			Ui.Pump(() => !(wizard.Step is FileRecovery.Components.ucRecoveryStep));

			Assert.Equal(new[] { "Error" }, wizard.Captions);
			Assert.IsType<ucTargetFolderStep>(wizard.Step);
		}
	}
}
