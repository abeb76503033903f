using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CommonLibrary.Classes;
using CommonLibrary.Components.Steps;
using CommonLibrary.Forms;
using FileRecovery;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The disk image, a second disk with no file system, a settings folder of its own, and a file
/// type in the registry whose PerceivedType gives the category "Document".
/// </summary>
public class WizardFixture : DiskImage
{
	public WizardFixture()
	{
		Run("truncate -s 20M nofs.img; printf 'label: dos\\nstart=2048,type=83\\n' | sfdisk -q nofs.img");
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Folder, "config"));
		Environment.SetEnvironmentVariable("FILERECOVERY_DISKS", DiskPath + ":" + Path.Combine(Folder, "nofs.img"));
		using (var key = Registry.ClassesRoot.CreateSubKey(".frdoc"))
		{
			key.SetValue("", "frdocfile");
			key.SetValue("PerceivedType", "document");
		}
		using (var key = Registry.ClassesRoot.CreateSubKey("frdocfile"))
			key.SetValue("", "Recovery test document");
	}

	public string ConfigFile(string name)
	{
		return Directory.GetFiles(Path.Combine(Folder, "config"), name, SearchOption.AllDirectories).Single();
	}

	public override void Dispose()
	{
		Registry.ClassesRoot.DeleteSubKeyTree(".frdoc");
		Registry.ClassesRoot.DeleteSubKeyTree("frdocfile");
		base.Dispose();
	}
}

/// <summary>
/// Drives the program's own windows: answers each message box with Answer and the language form
/// with OK, and keeps their captions, and pumps the message loop while a step's worker runs.
/// </summary>
public class Ui : IDisposable
{
	public readonly List<string> Captions = new List<string>();
	public DialogResult Answer = DialogResult.OK;
	public Action<Form> OnForm = form => { };
	readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 20 };

	public Ui()
	{
		timer.Tick += (s, e) =>
		{
			foreach (Form form in new ArrayList(Application.OpenForms))
			{
				if (form.GetType().Name == "MessageBoxForm")
				{
					Captions.Add(form.Text);
					form.DialogResult = Answer;
				}
				else if (form is LanguageForm && form.Visible)
				{
					Captions.Add(form.Text);
					All(form).OfType<Button>().Single().PerformClick();
				}
				else
					OnForm(form);
			}
		};
		timer.Start();
	}

	public static void Pump(Func<bool> until)
	{
		var watch = Stopwatch.StartNew();
		while (!until())
		{
			Assert.True(watch.Elapsed < TimeSpan.FromSeconds(60), "timed out");
			Application.DoEvents();
			Thread.Sleep(5);
		}
	}

	public static IEnumerable<Control> All(Control root)
	{
		return root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
	}

	/// <summary>
	/// Raises a control's protected On... method, as a click or a key would.
	/// </summary>
	public static void Raise(Control control, string method, EventArgs e)
	{
		control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
	}

	public virtual void Dispose()
	{
		timer.Stop();
	}
}

/// <summary>
/// MainForm built as Program builds it, shown, with its wizard's buttons.
/// </summary>
public class Wizard : Ui
{
	public readonly MainForm Form;

	public Wizard()
	{
		// As Program.Main sets them before it builds MainForm.
		Limitation.GetInstance().fc = 10;
		ProgrammResourse._ProgrammResourse.ProgrammPrice = "$ 19.95";
		Form = new MainForm();
		Form.Show();
		Pump(() => Form.Visible);
	}

	public ucStep Step
	{
		get { return All(Form).OfType<ucStep>().First(); }
	}

	public T Find<T>(string name = null) where T : Control
	{
		return All(Form).OfType<T>().First(c => name == null || c.Name == name);
	}

	public bool NextEnabled
	{
		get { return Form.Wizard.wizardControl.btnNext.Enabled; }
	}

	public void Next()
	{
		Form.Wizard.wizardControl.btnNext.PerformClick();
		Application.DoEvents();
	}

	public void Back()
	{
		Form.Wizard.wizardControl.btnBack.PerformClick();
		Application.DoEvents();
	}

	/// <summary>
	/// From the welcome step to the drives step.
	/// </summary>
	public void ToDrives()
	{
		Next();
		Next();
		Pump(() => Step.GetType().Name == "ucSystemDrivesStep");
	}

	/// <summary>
	/// Scans the drive of the tree node whose text starts with drive, and waits until the scan
	/// step has handed on.
	/// </summary>
	public void Scan(string drive)
	{
		var tree = Find<TreeView>("tvDrives");
		tree.SelectedNode = Nodes(tree.Nodes).First(n => n.Text.StartsWith(drive));
		Next();
		Pump(() => Step.GetType().Name != "ucFastScanStep");
	}

	public static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
	{
		return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));
	}

	public override void Dispose()
	{
		base.Dispose();
		Form.Close();
		Form.Dispose();
	}
}
