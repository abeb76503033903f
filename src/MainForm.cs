/*
 * Builds the recovery wizard by creating every step, linking each one to the next by type, and
 * adding them in order to the base form's wizard. BeforeStepChange handlers pass data only when
 * moving forward: the chosen drive goes to the scan step, the scan results go to the results step,
 * and the checked items plus the target-folder settings go to the recovery step. The finish step
 * can rebuild all steps and return to the welcome step.
 */
using System;
using System.Collections.Generic;
using CommonLibrary;
using CommonLibrary.BaseForms;
using CommonLibrary.Components.Steps;
using CommonLibrary.BaseClasses;
using FileRecovery.Components;
using FileRecovery.Classes;
using Helper;
using System.Drawing;
using FileRecovery.Properties;
namespace FileRecovery
{
	public partial class MainForm : BaseWizardForm
	{

		#region steps

		ucWelcomeStep welcomeStep;
		ucRegistrationStep registrationStep;
		ucSystemDrivesStep systemDrivesStep;
		ucFastScanStep fastScanStep;
		ucFastScanResultStep fastScanStepResult;
		ucTargetFolderStep targetFolderStep;
		ucRecoveryStep recoveryStep;
		ucFinishStep finishStep;

		#endregion


		public MainForm()
		{
			ExtensionsHelper eh = new ExtensionsHelper();
			eh.CreateIcoList();
			InitializeComponent();
			// The key is set after InitializeComponent and before Init, so it is in place before
			// any step is created.
			this.ProgrammSettingsRSAKey =
				@"<RSAKeyValue><Modulus>q8Q9KZ7gR9sk1knQbXEt79gvyy5lWEhZNji4v0CHLIEWifrCuKS9asVZgjgo+/Bcxho2kXLaQbIBTqsSU+WoViipICxxJSPS4N2MBJQkkBdyWPPuV6mMHUG5aR5W0TixM+tpZfM2eFiQ6NVdoO67e5DdEwfUkLlXVyIzZrx2M4c=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
			Init();
		}


		#region init

		/// <summary>
		/// Called from the constructor and again from finishStep_ReInitApp; each call creates fresh
		/// step instances, so no step state carries over to a restart.
		/// </summary>
		public void Init()
		{
			//init steps
			welcomeStep = new ucWelcomeStep();
			welcomeStep.NextStep = typeof(ucRegistrationStep);

			registrationStep = new ucRegistrationStep();
			registrationStep.NextStep = typeof(ucSystemDrivesStep);

			systemDrivesStep = new ucSystemDrivesStep();
			systemDrivesStep.StepTitle = StringTranslator.Translate("Step 1 of 6: Select the drive");
			systemDrivesStep.StepTitleDescription = StringTranslator.Translate("Specify the physical or logical drive on which it is necessary to search for deleted files");
			systemDrivesStep.StepBottomText = "Select the drive and click Next to continue...";

			systemDrivesStep.NextStep = typeof(ucFastScanStep);
			systemDrivesStep.BeforeStepChange += systemDrivesStep_BeforeStepChange;


			fastScanStep = new ucFastScanStep();
			fastScanStep.StepTitle = StringTranslator.Translate("Step 2 of 6: Reading disc.");
			fastScanStep.StepTitleDescription = StringTranslator.Translate("Analysis of the file system");
			fastScanStep.StepBottomText = "Please wait...";

			fastScanStep.NextStep = typeof(ucFastScanResultStep);
			fastScanStep.BeforeStepChange += fastScanStep_BeforeStepChange;

			fastScanStepResult = new ucFastScanResultStep();
			fastScanStepResult.StepTitle = StringTranslator.Translate("Step 3 of 6: Scan results");
			fastScanStepResult.StepTitleDescription = "List of deleted files";
			fastScanStepResult.StepBottomText = "Please, select one or more files and click Next to recovery...";
			fastScanStepResult.NextStep = typeof(ucTargetFolderStep);
			// Going back from the results step returns to drive selection rather than to the scan
			// step.
			fastScanStepResult.BackStep = typeof(ucSystemDrivesStep);

			targetFolderStep = new ucTargetFolderStep(false, true);
			targetFolderStep.StepTitle = StringTranslator.Translate("Step 4 of 6: Where will be save files?");
			targetFolderStep.StepTitleDescription = StringTranslator.Translate("The target folder where the recovered files will be saved");
			targetFolderStep.BeforeStepChange += targetFolderStep_BeforeStepChange;
			targetFolderStep.NextStep = typeof(ucRecoveryStep);
			targetFolderStep.lblHint.Text = StringTranslator.Translate("Warning: Never save recovered files to the same logical disk where they are recovered from as this may cause unpredictable results and loss of data!");
			targetFolderStep.ucBufferedPanel2.BackColor = Color.LightPink;

			recoveryStep = new ucRecoveryStep();
			recoveryStep.StepTitle = StringTranslator.Translate("Step 5 of 6: Recovery");
			recoveryStep.StepTitleDescription = StringTranslator.Translate("Please Wait...");
			recoveryStep.StepBottomText = StringTranslator.Translate("Please Wait...");
			recoveryStep.NextStep = typeof(ucFinishStep);

			finishStep = new ucFinishStep();
			finishStep.StepTitle = StringTranslator.Translate("Step 6 of 6: Recovery completed");
			finishStep.ReInitApp += finishStep_ReInitApp;
			finishStep.OnLoadStep += finishStep_OnLoadStep;




			// Clearing first stops a second Init from adding a duplicate set of steps.
			this.Wizard.Clear();
			//add steps
			this.Wizard.AddStep(welcomeStep);
			this.Wizard.AddStep(registrationStep);
			this.Wizard.AddStep(systemDrivesStep);
			this.Wizard.AddStep(fastScanStep);
			this.Wizard.AddStep(fastScanStepResult);
			this.Wizard.AddStep(targetFolderStep);
			this.Wizard.AddStep(recoveryStep);
			this.Wizard.AddStep(finishStep);


		}

		void finishStep_OnLoadStep(ucStep step)
		{
			finishStep.TargetFolder = BaseSettings<TargetFolderSettings>.GetSettings().TargetFolder;
		}


		/// <summary>
		/// Keeps the items from fastScanStep.Items, the same collection handed to the results step,
		/// that have IsChecked set. It reads both target-folder settings at the moment Next is
		/// pressed.
		/// </summary>
		void targetFolderStep_BeforeStepChange(ucStep step,bool next,ref bool cancel)
		{
			if(next)
			{
				recoveryStep.Items = new List<FileRecovery.Classes.ResultItem>();
				//get list of checked items
				foreach(var itm in fastScanStep.Items)
				{
					if(itm.IsChecked)
						recoveryStep.Items.Add(itm);
				}
				recoveryStep.KeepFolderStructure = BaseSettings<TargetFolderSettings>.GetSettings().KeepTheFolderStructure;
				recoveryStep.TargetFolder = BaseSettings<TargetFolderSettings>.GetSettings().TargetFolder;
			}
		}

		/// <summary>
		/// Hands the scan's items, categories and total deleted size to the results step; moving
		/// back copies nothing.
		/// </summary>
		void fastScanStep_BeforeStepChange(ucStep step,bool next,ref bool cancel)
		{
			if(next)
			{
				fastScanStepResult.TotalSize = fastScanStep.TotalDeletedSize;
				fastScanStepResult.Items = fastScanStep.Items;
				fastScanStepResult.Categories = fastScanStep.Categories;
			}
		}

		/// <summary>
		/// SelectedDrive is passed on as it is, so it is null when the selected node's tag is not a
		/// Drive.
		/// </summary>
		void systemDrivesStep_BeforeStepChange(ucStep step,bool next,ref bool cancel)
		{
			if(next)
			{
				fastScanStep.selectedDrive = (step as Components.ucSystemDrivesStep).SelectedDrive;
			}
		}

		/// <summary>
		/// Init replaces every step, so ChangeStep has to target the new welcomeStep instance that
		/// Init created.
		/// </summary>
		void finishStep_ReInitApp(object sender,EventArgs e)
		{
			this.Init();
			this.Wizard.ChangeStep(this.welcomeStep);
		}
		#endregion

	}
}
