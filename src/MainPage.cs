/*
 * Runs a firmware update on a remote device from one page. A click runs UpdateFirmware, which uses
 * an UpdateHelper to find the host, upload an archive and run a fixed series of shell commands on
 * it. Each blocking helper call runs inside Task.Run and is awaited, so the page updates its
 * status text and button between steps. Each step adds to the status text, and a failed step calls
 * UpdateButtonError and returns, so a later step runs only after all earlier ones succeed. Any
 * exception ends in the outer catch, which copies the log to the clipboard.
 */
using System;
namespace MantisUpdater {
	[System.ComponentModel.DesignTimeVisible(false)]
	public partial class MainPage: Xamarin.Forms.ContentPage {
		/// <summary>
		/// Put into the description text in place of $VERSION.
		/// </summary>
		string mantisScriptVersion="2.10.3";
		/// <summary>
		/// Local file that the copy step uploads to /tmp/mantis_upload.dat.
		/// </summary>
		string mantisArchive="mantis-2.10.3.dat";
		/// <summary>
		/// Expected byte count of the extracted mantis.py, which the checksum step compares
		/// against.
		/// </summary>
		int mantisScriptBytes=408305;
		public MainPage() {
			InitializeComponent();
			description.Text="This program will update the firmware of your MellaNia housing to version $VERSION.";
			// Fills the placeholder, so the text ends "to version 2.10.3."
			description.Text=description.Text.Replace("$VERSION",mantisScriptVersion);
			instructions.Text="Please start your Insta360 Pro2 and MellaNia housing, and connect your computer to the camera's WiFi network. Then click on 'Update Firmware' to start the update process.";
			instructions.Text=instructions.Text.Replace("$VERSION",mantisScriptVersion);
			status.Text="";
			status.Unfocus();
			button.Text="Update Firmware";
		}

		/// <summary>
		/// Disables the button so the sequence cannot start again while it runs; the success and
		/// error states enable it again.
		/// </summary>
		void UpdateButtonUpdating() {
			button.Text="Updating ...";
			button.BorderColor=Xamarin.Forms.Color.FromHex("#2196f3");
			button.BackgroundColor=Xamarin.Forms.Color.FromHex("#2196f3");
			button.IsEnabled=false;
		}

		void UpdateButtonSuccess() {
			button.Text="Update Success!";
			button.BorderColor=Xamarin.Forms.Color.FromHex("#00a86b");
			button.BackgroundColor=Xamarin.Forms.Color.FromHex("#00a86b");
			button.IsEnabled=true;
			DebugWriteLine("Update Success!");
		}

		void UpdateButtonError(string message) {
			button.Text=message;
			button.BorderColor=Xamarin.Forms.Color.FromHex("#e23d28");
			button.BackgroundColor=Xamarin.Forms.Color.FromHex("#e23d28");
			button.IsEnabled=true;
			// Makes the status box editable after a failure.
			status.IsReadOnly=false;
			DebugWriteLine(message);
		}

		void DebugWriteLine(string message) {
			System.Diagnostics.Debug.WriteLine(message);
		}

		/// <summary>
		/// Starts the update without awaiting it; UpdateFirmware catches its own exceptions.
		/// </summary>
		async void OnButtonClicked(object sender,EventArgs args) {
			UpdateFirmware();
		}

		async void UpdateFirmware() {
			try {
				int tries=0;
				// Each step with a retry loop runs its command at most twice.
				int maxTries=2;
				bool success=false;
				UpdateButtonUpdating();
				var updater=new UpdateHelper();
				status.Text="Looking for MellaNia ... ";
				DebugWriteLine("Looking for MellaNia ... ");
				// FindHost also sets updater.address, which the next line reads.
				success=await System.Threading.Tasks.Task.Run(()=>updater.FindHost());
				if(success) {
					status.Text+="found at "+updater.address+"\n";
				} else {
					status.Text+="Could not find MellaNia on the network.\n";
					status.Text+="Please retry, or contact support at info@updater-support.example if the error persists.\n";
					UpdateButtonError("Connection Error");
					return;
				}
				status.Text+="Copying update ... ";
				DebugWriteLine("Copying update ... ");
				success=await System.Threading.Tasks.Task.Run(()=>updater.CopyFileFromLocalToRemote(mantisArchive,"/tmp/mantis_upload.dat"));
				if(success) {
					status.Text+="success.\n";
				} else {
					status.Text+="File Copy Error.\n";
					UpdateButtonError("File Copy Error");
					return;
				}
				status.Text+="Preparing update ... ";
				// The next step overwrites this command's output without checking it.
				var output=await System.Threading.Tasks.Task.Run(()=>updater.RunCommand("sudo systemctl kill -s 9 mantis"));
				tries=0;
				do {
					DebugWriteLine("Preparing update ... ");
					tries++;
					// file size of compiled script is 408305
					output=await System.Threading.Tasks.Task.Run(()=>updater.RunCommand("sudo mkdir -p /home/pi/mantis ; sudo tail -c +1001 /tmp/mantis_upload.dat > /tmp/mantis_upload.tgz"));
					DebugWriteLine(output);
					// Any output at all, including error text from mkdir or tail, counts as a
					// failure and causes a retry.
					success=string.IsNullOrEmpty(output);
				} while(tries<maxTries && !success);
				if(success) {
					status.Text+="success.\n";
				} else {
					status.Text+="Preparation Error. The log has been copied to your clipboard. Please retry, or contact support at info@updater-support.example if the error persists.\n";
					status.Text+=output;
					await Xamarin.Essentials.Clipboard.SetTextAsync(status.Text);
					UpdateButtonError("Preparation Error");
					return;
				}
				status.Text+="Extracting update ... ";
				tries=0;
				do {
					DebugWriteLine("Extracting update ... ");
					tries++;
					output=await System.Threading.Tasks.Task.Run(()=>updater.RunCommand("sudo tar zxvf /tmp/mantis_upload.tgz -C /home/pi/mantis ; sudo sync"));
					DebugWriteLine(output);
					// tar's verbose listing names each file it extracts, so "mantis.py" in the
					// output means that file was unpacked.
					success=output.Contains("mantis.py");
				} while(tries<maxTries && !success);
				if(success) {
					status.Text+="success.\n";
				} else {
					status.Text+="Extraction Error. The log has been copied to your clipboard. Please retry, or contact support at info@updater-support.example if the error persists.\n";
					status.Text+=output;
					await Xamarin.Essentials.Clipboard.SetTextAsync(status.Text);
					UpdateButtonError("Extraction Error");
					return;
				}
				status.Text+="Verifying checksum ... ";
				DebugWriteLine("Verifying checksum ... ");
				// wc -c prints the size and then the file name. The first xargs trims the spacing,
				// cut keeps the first six characters and the last xargs trims again, leaving
				// something like "408305".
				output=await System.Threading.Tasks.Task.Run(()=>updater.RunCommand("cd /home/pi/mantis ; wc -c mantis.py | xargs | cut -c1-6 | xargs"));
				DebugWriteLine(output);
				// If the output is not a number, int.Parse throws and control goes to the outer
				// catch.
				success=int.Parse(output)==mantisScriptBytes;
				if(success) {
					status.Text+="success.\n";
				} else {
					status.Text+="Checksum Error.\n";
					status.Text+="Please retry, or contact support at info@updater-support.example if the error persists.\n";
					UpdateButtonError("Checksum Error");
					return;
				}
				status.Text+="Installing update ... ";
				tries=0;
				do {
					DebugWriteLine("Installing update ... ");
					tries++;
					output=await System.Threading.Tasks.Task.Run(()=>updater.RunCommand("sudo chown -R pi:pi /home/pi/mantis ; cd /home/pi/mantis ; sudo ./install.sh ; sudo sync"));
					DebugWriteLine(output);
					// This check depends on install.sh printing this phrase.
					success=output.Contains("Installation success");
				} while(tries<maxTries && !success);
				if(success) {
					status.Text+="success.\n";
				} else {
					status.Text+="Installation Error. The log has been copied to your clipboard. Please retry, or contact support at info@updater-support.example if the error persists.\n";
					status.Text+=output;
					await Xamarin.Essentials.Clipboard.SetTextAsync(status.Text);
					UpdateButtonError("Installation Error");
					return;
				}
				status.Text+="Verifying installation ... ";
				DebugWriteLine("Verifying installation ... ");
				// Runs the installed script once; its output must contain "Success. Mantis" for
				// the step to pass.
				output=await System.Threading.Tasks.Task.Run(()=>updater.RunCommand("cd /home/pi/mantis ; sudo python3 mantis.py -v 1 -l none"));
				DebugWriteLine(output);
				success=output.Contains("Success. Mantis");
				if(success) {
					status.Text+="success.\n";
				} else {
					status.Text+="Verification Error. The log has been copied to your clipboard. Please retry, or contact support at info@updater-support.example if the error persists.\n";
					status.Text+=output;
					await Xamarin.Essentials.Clipboard.SetTextAsync(status.Text);
					UpdateButtonError("Verification Error");
					return;
				}
				status.Text+="Cleaning up ... ";
				DebugWriteLine("Cleaning up ... ");
				// This output is logged but not checked, so this step always reports success.
				output=await System.Threading.Tasks.Task.Run(()=>updater.RunCommand("sudo rm /tmp/mantis*"));
				DebugWriteLine(output);
				status.Text+="success.\n";
				status.Text+="Update complete. Please turn the power off and on.\n";
				// Success is shown before the restart command runs, because that call is expected
				// to end in an exception.
				UpdateButtonSuccess();
				try {
					await System.Threading.Tasks.Task.Run(()=>updater.RunCommand("cd /home/pi/mantis ; sudo ./restart.sh"));
				} catch (Exception) {
					// exception is expected because restart.sh restart ssh
				}
			} catch(Exception error) {
				// Catches exceptions from any step, such as FindHost, the copy or the parse. The
				// full exception text is added to the status so the clipboard copy includes it.
				status.Text+="Update Error. The log has been copied to your clipboard. Please retry, or contact support at info@updater-support.example if the error persists.\n";
				status.Text+=error.ToString();
				await Xamarin.Essentials.Clipboard.SetTextAsync(status.Text);
				UpdateButtonError("Update Failed. Please retry.");
			}
		}
	}
}
