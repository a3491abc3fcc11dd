/*
 * Manages registration state: user details, serial number, install time and remaining trial days
 * are loaded from and saved to application settings, and registration goes to a web service. The
 * constructor sets defaults and then loads the settings. SendRegistration validates the user data,
 * builds a form body and hands it to Register, which posts it, parses KEY:, Serial: and Date:
 * lines from the reply into the fields and persists them. GetRegistrationState and TrialDaysLeft
 * read those fields, so they reflect a reply only after Register has run or the settings have been
 * reread. Static helpers protect strings for the current Windows user.
 */
using System;
using System.Text;
using System.IO;
using System.Security;
using System.Runtime.InteropServices;
using System.Net;
using System.Security.Cryptography;
using RalleVan.Localization;

// WEB based registration server for Elretra
namespace RalleVan.PELBEDOR
{
	public class PELBEDORRegister
	{
		#region Constants

		// Return code from registration process
		public enum RegistrationResult
		{
			RegistrationSucceeded,			// Registration succeeded
			InvalidRegistrationData,		// Syntax error in the registration data (too long, format incorrect)
			SerialNumberRequired,			// Serial number not entered for non-trial version
			InternetCommunicationError,		// Unable to connect to the internet
			RegistrationServerError,		// Registration server encountered a problem
			TooManyRegistrations,			// Too many registration for this serial number
			UnlockFailed,					// Failed to unlock (registered while locked)
			InvalidSerialNumber,			// Serial number not recognized as a Elretra serial
			ProxyAuthenticationRequired,	// A proxy requires authentication (username/password)
			RegistryKeyInaccessible,		// Cannot open or create Elretra setup key
			WrapperKeyRequired,				// The Wrapper key require reserial message with upgrade code
			RegistrationStateUnknown		// Not sure if registration succeeded
		}

		// Possible registration states for the application
		public enum RegistrationStatus
		{
			Unregistered,
			Registered,
			Trial,
			Expired
		}
		#endregion

		#region Properties

		/// <summary>
		/// Passed to both Protect and Unprotect; data protected with these bytes can only be
		/// unprotected with the same bytes.
		/// </summary>
		static byte[] entropy = Encoding.Unicode.GetBytes("Salt Is Not A Password");

		// Registration data. Phone and address info may be null
		string m_SerialNumber;
		string m_languageCode;		// Language code for product (Default English)
		string m_productID;			// ID for product to be registered
		string m_vendor;			// Name of vendor (reseller) processing registration
		string m_registerURL;		// URL for registration service
		bool m_isTrial;				// The application is currently running as trial
		int m_daysLeft;				// Days left in the stored trial for this client
		DateTime m_installTime;		// Time when installation occurred
		/// <summary>
		/// Filled from the reply's Date: line and persisted as SNDate.
		/// </summary>
		DateTime m_SerialNumberDate;

		/// <summary>
		/// Two-digit value parsed from the returned serial and persisted as Duration.
		/// </summary>
		int m_duration;
		string m_key;
		string m_SerialReturned;

		string webData;

		private string DefaultProductID = "YOUR_PRODUCT_ID";
		private string vendor = "PELBEDOR";
		private string httpbase = "http://registration.example";
		private string urlElretra = "/aossync/doregister.php";
		private string TrialProductID = "YOUR_TRIAL_PRODUCT_ID";
		private string vendorElretra = "Trial";

		private string languageCode = "1";

		/// <summary>
		/// Checked by SendRegistration, copied to settings by saveRegistrationInformation, and
		/// replaced by SetRegistrationInfo.
		/// </summary>
		public RegistrationData m_registrationData;

		#endregion

		#region Methods

		// Check and initialize any registration data
		public PELBEDORRegister()
		{
			// Get our defaults
			setDefaults();

			// Must exist before the settings are read, because readRegistrationInformation writes
			// into it.
			m_registrationData = new RegistrationData();

			// On first run the defaults are written to settings and then read back. The flag stops
			// later constructions from resetting stored data.
			if (!Properties.Settings.Default.RegDefaultsSet)
			{
				readRegistrationInformation(true);
				Properties.Settings.Default.RegDefaultsSet = true;
			}
			else
			{
				readRegistrationInformation(false);
			}

		}

		/// <summary>
		/// Resets the in-memory fields to a fresh 30-day state stamped now. Nothing reaches
		/// settings until saveRegistrationInformation runs.
		/// </summary>
		public void setDefaults()
		{
			m_languageCode = languageCode;
			m_SerialNumber = ""; // no serial number, so this is a trial
			m_productID = DefaultProductID;
			m_vendor = vendor;
			m_registerURL = urlElretra;
			m_isTrial = false;
			m_installTime = System.DateTime.Now;
			m_daysLeft = 30;
		}

		// Retrieve current registration data
		public bool GetRegistrationInfo(ref RegistrationData registrationData)
		{
			// True only when email, first name and last name are all non-empty.
			registrationData = m_registrationData;
			// return true if we have data for all mandatory fields
			return (m_registrationData.emailAddress.Length != 0
			&& m_registrationData.firstName.Length != 0
			&& m_registrationData.lastName.Length != 0);
		}

		// Set new registration information
		public bool SetRegistrationInfo(ref RegistrationData registrationData)
		{
			// The data is stored even when the three-field check fails.
			m_registrationData = registrationData;
			// return true if we have data for all mandatory fields
			return (m_registrationData.emailAddress.Length != 0
			&& m_registrationData.firstName.Length != 0
			&& m_registrationData.lastName.Length != 0);
		}

		public RegistrationData GetRegistrationInfo()
		{
			return m_registrationData;
		}

		// Report true if the app is registered as paid
		public bool IsRegistered()
		{
			// Any non-empty serial counts, whatever the trial flag says.
			return m_SerialNumber.Length != 0;
		}

		// Get what the server returned for a serial number, in case we were marked
		// unregistered due to the Wrapper Key error and we need to grab a new serial
		public string GetReturnedSerialNumber()
		{
			// Reloads every field from settings first, which recomputes the trial days and
			// overwrites unsaved in-memory changes.
			readRegistrationInformation(false);
			return this.m_SerialNumber;
		}

		// Return the current registration state of the app
		public RegistrationStatus GetRegistrationState()
		{
			RegistrationStatus state;

			// The trial flag takes precedence over a serial number.
			if (m_isTrial)
				state = RegistrationStatus.Trial;
			else if (m_SerialNumber.Length != 0)
				state = RegistrationStatus.Registered;
			else
				state = RegistrationStatus.Unregistered;

			return state;
		}

		// Return how many days are still left in the trial period (based on local storage)
		public int TrialDaysLeft()
		{
			// Registered reports 1 rather than a count. The other states report the stored days.
			switch (GetRegistrationState())
			{
				case RegistrationStatus.Expired:
					return 0;
				case RegistrationStatus.Registered:
					return 1;
				case RegistrationStatus.Unregistered:
				case RegistrationStatus.Trial:
				default:
					return m_daysLeft;
			}
		}
		#region PELBEDOR web server interface code

		// Using the web interface, register with Elretra. Return the error
		// if an error occurs.
		public RegistrationResult Register(string url, string postString)
		{
			// The url argument is a path appended to the fixed base address.
			string uri = httpbase + url;

			// create a request
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);

			// Encode the data
			ASCIIEncoding encoding = new ASCIIEncoding();
			// The body is ASCII-encoded, and ContentLength must match its byte count before the
			// request stream is opened.
			byte[] postdata = encoding.GetBytes(postString);
			//Set the Method property of the request to POST.
			request.Method = "POST";
			//Set the ContentType property of the WebRequest.
			request.ContentType = "application/x-www-form-urlencoded";
			// Set the ContentLength property of the WebRequest.
			request.ContentLength = postdata.Length;
			//trap for a URI exception or a 400
			try
			{
				//Get the request stream.
				using (Stream requestStream = request.GetRequestStream())
				{
					requestStream.Write(postdata, 0, postdata.Length);
				}
				//Get the response.
				HttpWebResponse response = (HttpWebResponse)request.GetResponse();

				//Get the stream containing content returned by the server.
				Stream dataStream = response.GetResponseStream();

				if (dataStream != null)
				{
					try
					{
						StreamReader streamReader = new StreamReader(dataStream);
						String readLine;
						String readSN = "";
						// Each reply line is checked for all three labels independently, ignoring
						// case. Each match takes the trimmed text from after the label to the end
						// of the line.
						while ((readLine = streamReader.ReadLine()) != null)
						{
							//cook the returned serial number
							int keyIndex = readLine.IndexOf("KEY:", StringComparison.OrdinalIgnoreCase);
							if (keyIndex != -1)
							{
								string SN_Key = readLine.Substring(keyIndex + 4);
								try
								{
									readSN = SN_Key.Trim();

								}
								catch (Exception ex)
								{
									TraceTool.TTrace.Error.Send(String.Format("Exception reading Key: {0}", ex.Message));
								}
							}
							keyIndex = readLine.IndexOf("Serial:", StringComparison.OrdinalIgnoreCase);
							if (keyIndex != -1)
							{
								string SN_SN = readLine.Substring(keyIndex + 7);
								try
								{
									// The serial is stored before the duration parse, so it
									// survives a parse failure. Characters 16 and 17 are the
									// duration: if they are 12, m_duration is 12. A serial shorter
									// than 18 characters, or non-digits there, throws, and the
									// error is traced.
									this.m_SerialNumber = SN_SN.Trim();
									// pull the duration value
									string DurValue = m_SerialNumber.Substring(16, 2);
									this.m_duration = Convert.ToInt32(DurValue);

								}
								catch (Exception ex)
								{
									TraceTool.TTrace.Error.Send(String.Format("Exception reading Serial: {0}", ex.Message));
								}
							}
							keyIndex = readLine.IndexOf("Date:", StringComparison.OrdinalIgnoreCase);
							if (keyIndex != -1)
							{
								string SN_Date = readLine.Substring(keyIndex + 5);
								try
								{
									// Parses with the current culture. On failure the error is
									// traced and the previous date is kept.
									this.m_SerialNumberDate = Convert.ToDateTime(SN_Date.Trim());
								}
								catch (Exception ex)
								{
									TraceTool.TTrace.Error.Send(String.Format("Exception reading Date: {0}", ex.Message));
								}

							}
							// Runs on every line once a serial is known. If no KEY: line has been
							// seen yet, readSN is empty, and SaveSerialNumber clears the serial
							// just read and marks a trial. So KEY: must come on or before the
							// Serial: line.
							if (m_SerialNumber.Length != 0)
							{
								// if this happens then there is no 'wrapper key'...and we must save the key
								if (m_key == null || m_key.Length == 0)
								{
									SaveSerialNumber(readSN);
								}
							}
						}
					}
					catch (Exception ex)
					{
						TraceTool.TTrace.Error.Send(String.Format("Exception getting stream reader: {0}", ex.Message));
					}

				}
			}
			catch (WebException we)
			{
				// No response at all means the server could not be reached
				if (we.Response == null)
				{
					// No response object means no HTTP reply arrived at all, for example when the
					// connection failed.
					return RegistrationResult.InternetCommunicationError;
				}
				// Get exception details
				using (WebResponse webResponse = we.Response)
				{
					HttpWebResponse httpResponse = (HttpWebResponse)webResponse;
					using (Stream dataStream = webResponse.GetResponseStream())
					{
						if (dataStream != null)
						{
							using (StreamReader sr_Error = new StreamReader(dataStream))
							{
								string webMessage = sr_Error.ReadToEnd();

								TraceTool.TTrace.Error.Send(String.Format("Update Check Exception: Code {0} Message: {1}", httpResponse.StatusCode, webMessage));
								System.Console.WriteLine(webMessage);
								// The error body is matched against this exact sentence to tell an
								// exhausted serial apart from other server errors.
								if (webMessage.Contains("This serial number has been registered the allocated number of times."))
								{
									return RegistrationResult.TooManyRegistrations;
								}
								else
								{
									return RegistrationResult.RegistrationServerError;
								}
							}
						}
					}
				}
			}
			// Success is reported whenever no WebException occurred, even if the reply held no
			// serial. Exceptions other than WebException from the request propagate to the caller.
			return RegistrationResult.RegistrationSucceeded;
		}

		#endregion


		#region Private routines

		/// <summary>
		/// With bSetDefaults, the defaults are first written to settings, so the reads below return
		/// them.
		/// </summary>
		void readRegistrationInformation(bool bSetDefaults)
		{
			if (bSetDefaults)
			{
				setDefaults();
				this.saveRegistrationInformation();
			}
			m_registrationData.firstName = Properties.Settings.Default.FirstName;
			m_registrationData.lastName = Properties.Settings.Default.LastName;
			m_registrationData.emailAddress = Properties.Settings.Default.Email;
			m_registrationData.serialNumber = Properties.Settings.Default.SerialNumber;

			m_SerialNumber = Properties.Settings.Default.SerialNumber;
			// see if we've never been installed then set the time if so
			m_installTime = Properties.Settings.Default.InstallTime;
			// MinValue means no install time was ever stored. The first load stamps the current
			// time and saves settings at once.
			if (m_installTime == DateTime.MinValue)
			{
				m_installTime = DateTime.Now;
				Properties.Settings.Default.InstallTime = m_installTime;
				Properties.Settings.Default.Save();
			}
			m_productID = Properties.Settings.Default.ProductKey;
			// An empty serial marks a trial; a non-empty one leaves the flag as it was.
			if (m_SerialNumber.Length == 0)
			{
				m_isTrial = true;
			}
			m_daysLeft = Properties.Settings.Default.DaysLeft;
			// A stored zero stays zero, so an expired trial is never recomputed. Otherwise the
			// result is 30 minus whole days since install: 12.5 days gives 18. An install time
			// more than a day in the future gives over 30, which resets the in-memory install time
			// to now and the days to 30. Negative values clamp to 0.
			if (m_daysLeft != 0)
			{
				// trim stored trial based on how long it has been since the app was installed
				TimeSpan duration = DateTime.Now - m_installTime;
				m_daysLeft = 30 - (int)(duration.TotalDays);

				if (m_daysLeft > 30)
				{
					m_installTime = DateTime.Now;
					m_daysLeft = 30;
				}
				if (m_daysLeft < 0)
					m_daysLeft = 0;
			}
			m_languageCode = Properties.Settings.Default.LanguageCode;
			m_vendor = vendor;
			m_registerURL = urlElretra;
		}

		// Initial registration, add us to the registration list, or tell us if
		// we already are on the list
		public RegistrationResult SendRegistration()
		{
			// This version requires an E-Mail and name in order to be sent
			if (m_registrationData.emailAddress.Length == 0
				|| m_registrationData.firstName.Length == 0
				|| m_registrationData.lastName.Length == 0)
			{
				return PELBEDORRegister.RegistrationResult.InvalidRegistrationData;
			}
			bool bTrial = false;
			// If they don't provide a serial number then they
			// are after a trial
			if (m_registrationData.serialNumber == null || (m_registrationData.serialNumber.Length == 0 && !m_registrationData.registerForTrial))
			{
				// A null serial always fails here; an empty one passes only when a trial is
				// requested.
				return RegistrationResult.SerialNumberRequired;
			}
			else
				if (m_registrationData.serialNumber.Length >= 3 && !m_registrationData.serialNumber.StartsWith("SYW") && !m_registrationData.serialNumber.StartsWith("syw"))
			{
				// A serial of three or more characters must start with SYW in upper or lower case.
				// Shorter non-empty serials pass this check.
				return PELBEDORRegister.RegistrationResult.InvalidRegistrationData;
			}
			// See if this is a trial and if so then use the appropriate url
			if (m_registrationData.registerForTrial)
			{
				// The switched product ID and vendor stay in place for later requests until the
				// fields are reloaded.
				bTrial = true;
				m_productID = TrialProductID;
				m_vendor = vendorElretra;
				m_registerURL = urlElretra;
			}
			string userCommand = "REGISTERSERIALNUMBER";
			if (bTrial)
			{
				userCommand = "PURCHASE";
				// A trial sends the purchase command with an empty serial, even if one was typed.
				m_registrationData.serialNumber = "";
			}
			// Set a date we know will start the trial period
			DateTime IssueDate = System.DateTime.Now;
			
			// Month, day and four-digit year from the local clock, each zero-padded and separated
			// by slashes.
			string issueDateString = IssueDate.Month.ToString("00") + "/" + IssueDate.Day.ToString("00") + "/" + IssueDate.Year.ToString("0000");

			// We always send something for phone number, it is mandatory on the server.
			string phoneNumber = m_registrationData.phoneNumber;
			
			// Fields are joined in this fixed order. Unused ones such as REG_NAME, COMPANY and FAX
			// are still sent empty.
			string datastring = "PURCHASE_ID=0&RUNNING_NO=1";
			datastring += "&PURCHASE_DATE=";
			datastring += issueDateString;
			datastring += "&PRODUCT_ID=";
			datastring += m_productID;
			datastring += "&VENDORSERIALNUMBER=";
			datastring += m_registrationData.serialNumber;
			datastring += "&VENDORUSERID=";
			datastring += m_registrationData.emailAddress;
			datastring += "&QUANTITY=1";
			datastring += "&REG_NAME=";
			datastring += "&VENDORID=";
			datastring += m_vendor;
			datastring += "&FIRSTNAME=";
			datastring += m_registrationData.firstName;
			datastring += "&LASTNAME=";
			datastring += m_registrationData.lastName;
			datastring += "&COMPANY=";
			datastring += "&EMAIL=";
			datastring += m_registrationData.emailAddress;
			datastring += "&PHONE=";
			datastring += phoneNumber;
			datastring += "&FAX=";
			datastring += "&STREET=";
			datastring += m_registrationData.address1;
			datastring += "&ADDRESS2=";
			datastring += m_registrationData.address2;
			datastring += "&ADDITIONAL2=";
			datastring += "&CITY=";
			datastring += m_registrationData.city;
			datastring += "&ZIP=";
			datastring += m_registrationData.zipcode;
			datastring += "&STATECODE=";
			datastring += m_registrationData.state;
			datastring += "&COUNTRYCODE=";
			datastring += m_registrationData.country;
			datastring += "&LANGUAGE_ID=";
			datastring += m_languageCode;
			datastring += "&VENDORCOMMAND=";
			datastring += userCommand;


			// The reply updates the serial fields as a side effect before the result comes back.
			return Register(m_registerURL, datastring);
		}



		// Save the registration info
		public void SaveSerialNumber(string key)
		{
			// Only whether key is empty matters: empty clears the serial and marks a trial,
			// otherwise the trial flag is cleared. Then every field is copied to settings.
			if (key.Length == 0)
			{
				m_isTrial = true;
				m_SerialNumber = "";
			}
			else
			{
				m_isTrial = false;
			}
			// save the values
			this.saveRegistrationInformation();
		}
		/// <summary>
		/// Copies each persisted field into the settings object and always returns true.
		/// </summary>
		private bool saveRegistrationInformation()
		{
			bool bResult = true;

			Properties.Settings.Default.FirstName = this.m_registrationData.firstName;
			Properties.Settings.Default.LastName = this.m_registrationData.lastName;
			Properties.Settings.Default.Email = this.m_registrationData.emailAddress;
			Properties.Settings.Default.SerialNumber = this.m_SerialNumber;
			Properties.Settings.Default.InstallTime = this.m_installTime;
			Properties.Settings.Default.ProductKey = this.m_productID;
			Properties.Settings.Default.IsTrial = this.m_isTrial;
			Properties.Settings.Default.DaysLeft = this.m_daysLeft;
			Properties.Settings.Default.LanguageCode = this.m_languageCode;
			Properties.Settings.Default.SNDate = this.m_SerialNumberDate;
			Properties.Settings.Default.Duration = this.m_duration;

			return bResult;
		}


		/// <summary>
		/// Round trip with DecryptString. The SecureString is turned into text, and its UTF-16
		/// bytes are protected for the current Windows user with the shared entropy. The result is
		/// returned as Base64.
		/// </summary>
		public static string EncryptString(System.Security.SecureString input)
		{
			byte[] encryptedData = System.Security.Cryptography.ProtectedData.Protect(
				Encoding.Unicode.GetBytes(ToInsecureString(input)),
				entropy,
				System.Security.Cryptography.DataProtectionScope.CurrentUser);
			return Convert.ToBase64String(encryptedData);
		}
		#endregion
		public static SecureString DecryptString(string encryptedData)
		{
			try
			{
				// Bad Base64, data from another user or different entropy all end in the catch and
				// give an empty SecureString instead of an error.
				byte[] decryptedData = System.Security.Cryptography.ProtectedData.Unprotect(
					Convert.FromBase64String(encryptedData),
					entropy,
					System.Security.Cryptography.DataProtectionScope.CurrentUser);
				return ToSecureString(Encoding.Unicode.GetString(decryptedData));
			}
			catch
			{
				return new SecureString();
			}
		}

		public static SecureString ToSecureString(string input)
		{
			SecureString secure = new SecureString();
			foreach (char c in input)
			{
				secure.AppendChar(c);
			}
			// Made read-only so callers can't append to the returned value.
			secure.MakeReadOnly();
			return secure;
		}

		public static string ToInsecureString(SecureString input)
		{
			string returnValue = string.Empty;
			// The unmanaged BSTR copy is zeroed and freed in finally, even if the conversion
			// throws. The returned managed string is not cleared.
			IntPtr ptr = Marshal.SecureStringToBSTR(input);
			try
			{
				returnValue = Marshal.PtrToStringBSTR(ptr);
			}
			finally
			{
				Marshal.ZeroFreeBSTR(ptr);
			}
			return returnValue;
		}
	}
}
#endregion
