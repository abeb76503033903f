// Stand-in for the maker's CommonLibrary (not to be had): the wizard form, the wizard with its
// header, step area and bottom bar, and the base of its steps.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CommonLibrary.Components;
using CommonLibrary.Components.Steps;

namespace CommonLibrary.BaseForms
{
	public class BaseWizardForm : Form
	{
		public ucWizard Wizard;

		public string ProgrammSettingsRSAKey { get; set; }

		public BaseWizardForm()
		{
			Wizard = new ucWizard();
			Wizard.Dock = DockStyle.Fill;
			Controls.Add(Wizard);
		}
	}
}

namespace CommonLibrary.Components
{
	/// <summary>
	/// The bottom bar: the step's bottom text, Back and Next.
	/// </summary>
	public class ucWizardControl : Panel
	{
		public Button btnBack = new Button();
		public Button btnNext = new Button();
		internal Label lblBottomText = new Label();

		public ucWizardControl()
		{
			Height = 44;
			lblBottomText.SetBounds(12, 0, 400, Height);
			lblBottomText.TextAlign = ContentAlignment.MiddleLeft;
			lblBottomText.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
			btnBack.Text = StringTranslator.Translate("< &Back");
			btnNext.Text = StringTranslator.Translate("&Next >");
			foreach (var button in new[] { btnBack, btnNext })
			{
				button.Size = new Size(85, 26);
				button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			}
			Controls.Add(lblBottomText);
			Controls.Add(btnBack);
			Controls.Add(btnNext);
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			btnNext.Location = new Point(Width - btnNext.Width - 12, (Height - btnNext.Height) / 2);
			btnBack.Location = new Point(btnNext.Left - btnBack.Width - 6, btnNext.Top);
			lblBottomText.Width = Math.Max(0, btnBack.Left - 18);
			base.OnLayout(e);
		}
	}

	public class ucWizard : UserControl
	{
		public ucWizardControl wizardControl = new ucWizardControl();
		private readonly Panel pnlHead = new Panel();
		private readonly PictureBox pbIcon = new PictureBox();
		private readonly Label lblTitle = new Label();
		private readonly Label lblDescription = new Label();
		private readonly Panel pnlStep = new Panel();

		private readonly List<ucStep> steps = new List<ucStep>();
		private readonly Stack<ucStep> history = new Stack<ucStep>();
		private ucStep current;

		/// <summary>
		/// True when the current step was entered going forward.
		/// </summary>
		public bool IsNextStep { get; private set; }

		public ucWizard()
		{
			pnlHead.Dock = DockStyle.Top;
			pnlHead.Height = 68;
			pbIcon.Size = new Size(48, 48);
			pbIcon.SizeMode = PictureBoxSizeMode.Zoom;
			pbIcon.BackColor = Color.Transparent;
			lblTitle.SetBounds(75, 12, 650, 22);
			lblTitle.Font = new Font(Font.FontFamily, 12F, FontStyle.Bold);
			lblDescription.SetBounds(75, 38, 650, 20);
			foreach (var label in new[] { lblTitle, lblDescription })
			{
				label.BackColor = Color.Transparent;
				label.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
			}
			pnlHead.Controls.Add(pbIcon);
			pnlHead.Controls.Add(lblTitle);
			pnlHead.Controls.Add(lblDescription);

			pnlStep.Dock = DockStyle.Fill;
			pnlStep.Padding = new Padding(8);
			pnlStep.Paint += (s, e) => e.Graphics.DrawRectangle(new Pen(StepControlsBorderColorLight), 4, 4, pnlStep.Width - 9, pnlStep.Height - 9);
			wizardControl.Dock = DockStyle.Bottom;
			wizardControl.btnBack.Click += (s, e) => Back();
			wizardControl.btnNext.Click += (s, e) => Next();

			// The step area is added first, so it fills what the header and the bar leave.
			Controls.Add(pnlStep);
			Controls.Add(pnlHead);
			Controls.Add(wizardControl);
		}

		#region look

		public Color HomeLinkColor
		{
			get { return wizardControl.BackColor; }
			set { wizardControl.BackColor = value; }
		}

		public Image StepControlBackgroundImage
		{
			get { return pnlStep.BackgroundImage; }
			set { pnlStep.BackgroundImage = value; }
		}

		public Color StepControlsBorderColorLight { get; set; }

		public Image StepHeadBackgroundImage
		{
			get { return pnlHead.BackgroundImage; }
			set { pnlHead.BackgroundImage = value; }
		}

		public Color StepHeadColor
		{
			get { return pnlHead.ForeColor; }
			set { pnlHead.ForeColor = value; }
		}

		public Image StepIcon
		{
			get { return pbIcon.Image; }
			set { pbIcon.Image = value; }
		}

		public Point StepIconPosition
		{
			get { return pbIcon.Location; }
			set { pbIcon.Location = value; }
		}

		#endregion

		/// <summary>
		/// Adds a step; the first step added to an empty wizard is shown.
		/// </summary>
		public void AddStep(ucStep step)
		{
			steps.Add(step);
			if (current == null)
				ChangeStep(step);
		}

		public void Clear()
		{
			if (current != null)
				pnlStep.Controls.Remove(current);
			current = null;
			steps.Clear();
			history.Clear();
		}

		public void ChangeStep(ucStep step)
		{
			Show(step, true);
		}

		/// <summary>
		/// Shows the step of the current step's NextStep type; with none, closes the form.
		/// </summary>
		public void Next()
		{
			if (!CanLeave(true))
				return;
			if (current.NextStep == null)
			{
				FindForm()?.Close();
				return;
			}
			var step = steps.Find(s => s.GetType() == current.NextStep);
			if (step == null)
				return;
			history.Push(current);
			Show(step, true);
		}

		/// <summary>
		/// Shows the current step's BackStep when set, else the step shown before it.
		/// </summary>
		public void Back()
		{
			if (!CanLeave(false))
				return;
			ucStep step = null;
			if (current.BackStep != null)
			{
				step = steps.Find(s => s.GetType() == current.BackStep);
				while (history.Count > 0 && history.Pop() != step)
				{
				}
			}
			else if (history.Count > 0)
				step = history.Pop();
			if (step != null)
				Show(step, false);
		}

		private bool CanLeave(bool next)
		{
			if (current == null)
				return false;
			bool cancel = false;
			current.RaiseBeforeStepChange(next, ref cancel);
			return !cancel;
		}

		private void Show(ucStep step, bool next)
		{
			if (current != null)
				pnlStep.Controls.Remove(current);
			current = step;
			IsNextStep = next;
			step.Dock = DockStyle.Fill;
			pnlStep.Controls.Add(step);
			UpdateHead(step);
			wizardControl.btnBack.Enabled = history.Count > 0;
			wizardControl.btnNext.Enabled = true;
			step.ShowStep();
			step.RaiseLoadStep();
		}

		internal void UpdateHead(ucStep step)
		{
			if (step != current)
				return;
			lblTitle.Text = step.StepTitle;
			lblDescription.Text = step.StepTitleDescription;
			wizardControl.lblBottomText.Text = step.StepBottomText;
		}
	}
}

namespace CommonLibrary.Components.Steps
{
	public delegate void BeforeStepChangeHandler(ucStep step, bool next, ref bool cancel);

	public delegate void LoadStepHandler(ucStep step);

	public class ucStep : UserControl
	{
		private string stepTitle = "", stepTitleDescription = "", stepBottomText = "";

		public string StepTitle
		{
			get { return stepTitle; }
			set { stepTitle = value; GetWizard()?.UpdateHead(this); }
		}

		public string StepTitleDescription
		{
			get { return stepTitleDescription; }
			set { stepTitleDescription = value; GetWizard()?.UpdateHead(this); }
		}

		public string StepBottomText
		{
			get { return stepBottomText; }
			set { stepBottomText = value; GetWizard()?.UpdateHead(this); }
		}

		/// <summary>
		/// The type of the step that Next shows; none closes the wizard.
		/// </summary>
		public Type NextStep { get; set; }

		/// <summary>
		/// The type of the step that Back shows; none goes to the step shown before.
		/// </summary>
		public Type BackStep { get; set; }

		/// <summary>
		/// Raised before the step is left; cancel keeps it.
		/// </summary>
		public event BeforeStepChangeHandler BeforeStepChange;

		/// <summary>
		/// Raised when the step is shown.
		/// </summary>
		public event LoadStepHandler OnLoadStep;

		public virtual void ShowStep()
		{
		}

		public void BtnsEnableChange(bool back, bool next)
		{
			var wizard = GetWizard();
			if (wizard == null)
				return;
			wizard.wizardControl.btnBack.Enabled = back;
			wizard.wizardControl.btnNext.Enabled = next;
		}

		/// <summary>
		/// The wizard that shows this step; null while it is not in one.
		/// </summary>
		public ucWizard GetWizard()
		{
			for (Control parent = Parent; parent != null; parent = parent.Parent)
			{
				if (parent is ucWizard)
					return (ucWizard)parent;
			}
			return null;
		}

		internal void RaiseBeforeStepChange(bool next, ref bool cancel)
		{
			BeforeStepChange?.Invoke(this, next, ref cancel);
		}

		internal void RaiseLoadStep()
		{
			OnLoadStep?.Invoke(this);
		}
	}
}
