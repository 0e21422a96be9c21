/*
 * Loads server data into the main control's pages and signs the user in. LoadVPNSettings and Login
 * run a retrying request loop on a worker task while the UI thread pumps messages with
 * Application.DoEvents. Each then hands its outcome to a Completed method, and
 * LoadLocationsCompleted receives an already-fetched location table the same way. Each Completed
 * method either fills the panel controls and shows the matching page, or sorts the errors: an
 * unauthorized error signs out, an empty error list starts another load after a wait, and running
 * past Settings.Default.MaximumTries ends with an error sound. Retry counts travel between the
 * load and Completed methods in the tries argument, and VPN settings are kept in
 * p_VPNSettingsCached so a later load skips the request.
 */
namespace SolnoTia.Frontend
{
    // Standard
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    // Installed
    using Newtonsoft.Json;
    
    // Project
    using RensaRix.Shared;
    using SolnoTia.Backend;
    using SolnoTia.Properties;
    
	public partial class UI : VirtualUserControl
    {
    	/// <summary>
    	/// A non-null locations table means success: keys are country codes and values are that
    	/// country's state names. A null table means failure, and errors is then read, so it must
    	/// not be null on that path. The tries value counts earlier attempts and is compared with
    	/// Settings.Default.MaximumTries before another LoadLocations call.
    	/// </summary>
    	private void LoadLocationsCompleted(SortedDictionary<string, List<string>> locations, List<ServerError> errors, bool showWindow, int tries)
    	{
    	    try
    	    {
        		if(locations != null)
        		{
        		    Global.LogEvent(GetType(), $"Locations loaded successfully: {locations.Count}");
        			
        			// Reused first for each country entry and then for each favorite entry.
        			VirtualLocation virtualLocation = null;
        			ClearCategoryPanel();
        			p_CategoryPanel.ButtonConfirm.Visible = true;
        			
        			foreach(KeyValuePair<string, List<string>> location in locations)
        			{
            			// Country codes absent from Global.VPNCountries are skipped entirely, so
            			// they get neither a country entry nor state entries.
            			if(Global.VPNCountries.ContainsKey(location.Key))
        				{
        				    string countryCode = location.Key;
        					// A country entry uses the code as both its id and its code, the
        					// display name from Global.VPNCountries, and an empty state.
        					virtualLocation = new VirtualLocation(new Country(countryCode, Global.VPNCountries[countryCode], countryCode, string.Empty, Global.VPNFlags[countryCode]));
        					
        					foreach(string state in location.Value)
        					{
        						// A state entry's id joins code and state, for example "CA" and
        						// "Ontario" give "CAOntario", and its display name is just the
        						// state.
        						virtualLocation.States.Add(new VirtualLocation(new Country($"{countryCode}{state}", state, countryCode, state, Global.VPNFlags[countryCode])));
        					}
        					
        					// States are ordered by display name with String.CompareTo, which
        					// compares using the current culture; items that are not
        					// VirtualLocation compare as equal and keep no defined order.
        					virtualLocation.States.Sort((x, y) => 
    				        {
                                if((x is VirtualLocation) && (y is VirtualLocation))
                                {
                                    VirtualLocation locationX = (VirtualLocation)x;
                                    VirtualLocation locationY = (VirtualLocation)y;
                                    return locationX.Country.Name.CompareTo(locationY.Country.Name);
                                }
                                else
                                {
                                    return 0;
                                }
        				    });
        					
        					// Inserted after the sort so the "Fastest" entry always sits at index
        					// 0, ahead of every state whatever its name.
        					virtualLocation.States.Insert(0, new VirtualLocation(new Country($"{countryCode}Fastest", "Fastest", countryCode, "Fastest", Global.VPNFlags[countryCode])));
        					
        					// Called once the state list is final, with the sorted states and the
        					// leading "Fastest" entry already in place.
        					virtualLocation.UpdateBounds();
        					
        					p_CategoryPanel.LocationsAll.Add(virtualLocation);
        					// "United States" is ranked ahead of every other country and the rest
        					// follow by name; for example Canada, United States, Brazil become
        					// United States, Brazil, Canada.
        					p_CategoryPanel.LocationsAll.Sort((x, y) => 
    				        {
                                if((x is VirtualLocation) && (y is VirtualLocation))
                                {
                                    VirtualLocation locationX = (VirtualLocation)x;
                                    VirtualLocation locationY = (VirtualLocation)y;
                                    
                                    if(locationX.Country.Name.Equals("United States"))
                                    {
                                        return locationY.Country.Name.Equals("United States") ? 0 : -1;
                                    }
                                    
                                    if(locationY.Country.Name.Equals("United States"))
                                    {
                                        return 1;
                                    }
                                    
                                    return locationX.Country.Name.CompareTo(locationY.Country.Name);
                                }
                                else
                                {
                                    return 0;
                                }
        				    });
        					
        					virtualLocation.UpdateFonts();
                            virtualLocation.Invalidate();
        				}
        			}
            			
        			// The same ordering is applied once more after every country has been added,
        			// so the final list starts with "United States" and is otherwise alphabetical.
        			p_CategoryPanel.LocationsAll.Sort((x, y) => 
				    {
                        if((x is VirtualLocation) && (y is VirtualLocation))
                        {
                            VirtualLocation locationX = (VirtualLocation)x;
                            VirtualLocation locationY = (VirtualLocation)y;
                            
                            if(locationX.Country.Name.Equals("United States"))
                            {
                                return locationY.Country.Name.Equals("United States") ? 0 : -1;
                            }
                            
                            if(locationY.Country.Name.Equals("United States"))
                            {
                                return 1;
                            }
                            
                            return locationX.Country.Name.CompareTo(locationY.Country.Name);
                        }
                        else
                        {
                            return 0;
                        }
				    });
        			
        			// Favorites are stored as JSON for a list of string pairs, with Item1 holding
        			// the country code and Item2 the state.
        			if(!string.IsNullOrEmpty(Settings.Default.Favorites))
        			{
        				List<Tuple<string, string>> favorites = JsonConvert.DeserializeObject<List<Tuple<string, string>>>(Settings.Default.Favorites);

        				foreach(Tuple<string, string> availableLocation in favorites)
        				{
        				    if(Global.VPNCountries.ContainsKey(availableLocation.Item1))
        					{
        					    string countryCode = availableLocation.Item1;
        					    string state = availableLocation.Item2;
        						// Uses the same id format as the state entries built above, while
        						// the display name reads "state, code", such as "Ontario, CA".
        						virtualLocation = new VirtualLocation(new Country($"{countryCode}{state}", $"{state}, {countryCode}", countryCode, state, Global.VPNFlags[countryCode]));
        						
        						// A favorite whose country is missing from the loaded table is
        						// still listed but flagged Unavailable; one whose code is unknown
        						// to Global.VPNCountries was already dropped by the check above.
        						if(!locations.Keys.Contains(countryCode))
        						{
        							virtualLocation.Unavailable = true;
        						}
        						
        						p_CategoryPanel.Favorites.Add(virtualLocation);
        						
        						virtualLocation.UpdateFonts();
                                virtualLocation.Invalidate();
        					}
        				}
        			}
        		}
        		else
        		{
        			// Every error is logged before any decision is made, and a single
        			// Unauthorized_Request among them is enough to sign out.
        			Global.LogEvent(GetType(), $"Failure loading locations, errors: {errors.Count}");
            		
            		bool unauthorized = false;
            		
        			foreach(ServerError error in errors)
        			{
        			    Global.LogEvent(GetType(), $"Error status: {error.Status}, Message: {error.Message}");
        			    
        				if(error.Status.Equals(StatusCodes.Unauthorized_Request))
        				{
        				    unauthorized = true;
        				}
        			}
        			
            		if(unauthorized)
            		{
            		    Global.LogEvent(GetType(), "Unauthorized request, logging out...");

            		    // Returns straight after signing out, so none of the pages at the end of
            		    // this method are shown.
            		    Logout();
            		    
                        return;
            		}
            		else if(errors.Count.Equals(0))
            		{
		                // An empty error list means the load failed without an explanation from
		                // the server. With MaximumTries 3 and WaitTime 2, tries goes 0 to 1, the
		                // thread waits 2000 ms and LoadLocations runs again; once tries reaches 3,
		                // the Unknown_Failure branch below runs instead.
		                if(tries < Settings.Default.MaximumTries)
		                {
		                    tries++;
		                    
		                    Global.LogEvent(GetType(), $"Failure loading locations {tries}/{Settings.Default.MaximumTries}, retrying in {Settings.Default.WaitTime} second(s)...");
                            
                            if(Settings.Default.WaitTime > 0)
                            {
                                Global.Wait(Settings.Default.WaitTime * 1000);
                            }
		                    
		                    // The retry goes back through LoadLocations, which is expected to call
		                    // this method again with its result; returning here keeps this call
		                    // from also showing the window.
		                    LoadLocations(showWindow, tries);
		                    
                            return;
		                }
		                else
		                {
		                    // This error is added only to the local list, so it surfaces only as a
		                    // debug alert; the method returns before any page is shown.
		                    ServerError error = new ServerError(StatusCodes.Unknown_Failure, "Failure loading locations (something went wrong)");
		                    
		                    errors.Add(error);
		                    
                            if(p_DebugMode)
                            {
                                 debug_Add_Settings_Alert($"{error.Status}: {error.Message}", AlertSeverity.High);
                            }
                            
		                    System.Media.SystemSounds.Asterisk.Play();
		                    
		                    return;
		                }
            		}
            		else
            		{
		                // When the server did report errors, the retry starts at once, with no
		                // wait.
		                if(tries < Settings.Default.MaximumTries)
		                {
		                    tries++;
		                    
		                    Global.LogEvent(GetType(), $"Failure loading locations: {tries}/{Settings.Default.MaximumTries}, retrying in {Settings.Default.WaitTime} second(s)...");
		                    
		                    LoadLocations(showWindow, 0);
		                    
		                    return;
		                }
		                else
		                {
		                    // Once the attempts run out, the control is re-enabled and the
		                    // location button's loading state is cleared; the method returns
		                    // without showing any page.
		                    Enabled = true;
                            p_ButtonLocation.Loading = false;
                            
                            return;
		                }
            		}
        		}
    	    }
    	    catch(Exception e)
    	    {
    	        // An exception is logged and execution then continues below, so the pages are
    	        // still shown after a partial rebuild.
    	        Global.LogEvent(GetType(), e, false, true, true);
    	    }
    	    
	        // Reached after a successful load or after a caught exception; every failure branch
	        // above has already returned.
	        if(showWindow)
	        {
	            ShowWindow(true);
	        }
	        
    		// Hides the account, VPN and antivirus pages; the alerts panel call differs from the
    		// others in this group only by its third flag.
    		ShowAccountInfo(false, false, false, false);
    		ShowAlertsPanel(false, false, true, false);
    		ShowVPNSettings(false, false, false, false, false, false, false);
    		ShowAntivirusSettings(false, false, false, false);
    		
    		Invalidate();
    	}
    	
    	/// <summary>
    	/// Opens the antivirus page with its first flag set and hides the other pages, without any
    	/// server request.
    	/// </summary>
    	private void LoadManualScan(bool showWindow = false)
    	{
    	    if(showWindow)
	        {
	            ShowWindow(true);
	        }
	        
    		ShowAccountInfo(false, false, false, false);
    		ShowAlertsPanel(false, false, false, false);
    		ShowVPNSettings(false, false, false, false, false, false, false);
    		ShowAntivirusSettings(true, false, false, false);
    		
    		Invalidate();
    	}
    	
    	/// <summary>
    	/// Requests the VPN settings only when none are cached, then passes the cached value, the
    	/// collected errors and the updated tries to LoadVPNSettingsCompleted, whether the request
    	/// succeeded or not.
    	/// </summary>
    	private void LoadVPNSettings(bool showWindow = false, int tries = 0)
    	{
            // These locals are captured by the worker lambda, written on the worker thread, and
            // read on the UI thread only after the task has completed.
            Command                                                          response = null;
            List<ServerError>                                                errors   = new List<ServerError>();
            ServiceResponse<StatusCodes, VPNSettings>                        result   = null;
            bool                                                             success  = false;
            
    	    try
    	    {
    	        // A cached value skips the request entirely, so LoadVPNSettingsCompleted then gets
    	        // the cache with an empty error list.
    	        if(p_VPNSettingsCached == null)
    	        {
                    Task task = Task.Run(() =>
                    {
                        while(true)
                        {
            	            // Result blocks the worker thread rather than the UI thread, which
            	            // keeps pumping messages in the loop further down.
            	            response = p_Communicator.SendCommand(CommandIDs.LoadVPNSettings, ResponseIDs.Standby_SuccessFail, String.Empty).Result;
            	            
            	            if(response != null)
            	            {
            	                // Only Response1 counts as success; the Info payload is
            	                // deserialized either way, because a failure still carries the
            	                // status and errors that the retry decision reads.
            	                success = response.ResponseID.Equals(ResponseIDs.Response1);
            	                result = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, VPNSettings>>(response.Info);
            	                
            	                if(success)
            	                {
            	                    p_VPNSettingsCached = result.Data;
            	                    break;
            	                }
            	                else
            	                {
            	                    response = null;
            	                    p_VPNSettingsCached = null;
            	                    
                                    // A Bad_Bearer_Token status stops retrying at once. Otherwise,
                                    // with MaximumTries 3 and tries starting at 0, failures raise
                                    // tries to 1, 2 and 3, so there are four attempts before the
                                    // error path runs.
                                    if((tries < Settings.Default.MaximumTries) && (result.Status != StatusCodes.Bad_Bearer_Token))
                                    {
                                        tries++;
                                        
            	                        Global.LogEvent(GetType(), $"Failure loading VPN settings: {tries}/{Settings.Default.MaximumTries}, retrying in {Settings.Default.WaitTime} second(s)...");
            	                        
                                        // WaitTime is in seconds and is multiplied by 1000 for
                                        // Global.Wait; a value of zero or less retries
                                        // immediately.
                                        if(Settings.Default.WaitTime <= 0)
                                        {
                                        	continue;
                                        }
                                        else
                                        {
	            	                        Global.Wait(Settings.Default.WaitTime * 1000);
	            	                        continue;
                                        }
                                    }
                                    else
                                    {
                                        // The server's own error list replaces the local one and
                                        // is what LoadVPNSettingsCompleted receives.
                                        errors = result.Errors;
                                        
                                        if(p_DebugMode)
                                        {
                                            foreach(ServerError error in errors)
                                            {
                                                 debug_Add_Settings_Alert($"{error.Status}: {error.Message}", AlertSeverity.High);
                                            }
                                        }
            	                        
                                        System.Media.SystemSounds.Asterisk.Play();
                                        break;
                                    }
            	                }
            	            }
            	            else
            	            {
                                // A null response is retried under the same limit; after the last
                                // attempt a Null_Response error is added, leaving the cache null.
                                if(tries < Settings.Default.MaximumTries)
                                {
                                    tries++;
                                    
            	                    Global.LogEvent(GetType(), $"LoadVPNSettings response is NULL: {tries}/{Settings.Default.MaximumTries}, retrying in {Settings.Default.WaitTime} second(s)...");
            	                    
                                    if(Settings.Default.WaitTime > 0)
                                    {
                                        Global.Wait(Settings.Default.WaitTime * 1000);
                                    }
                                }
                                else
                                {
                                    errors.Add(new ServerError(StatusCodes.Null_Response, $"LoadVPNSettings response is NULL, exceeded maximum tries ({Settings.Default.MaximumTries})"));
                                    break;
                                }
            	            }
                        }
                    });
                    
                    // Busy-waits while pumping window messages, so the window keeps painting and
                    // responding; other event handlers can run inside this wait before the result
                    // is handled.
                    while(!task.IsCompleted)
                    {
                        Application.DoEvents();
                    }
    	        }
    	    }
    	    catch(Exception e)
    	    {
    	        Global.LogEvent(GetType(), e, false, true, true);
    	    }
	        
    		// A failed request reaches this point with the cache null, which sends
    		// LoadVPNSettingsCompleted down its error branch.
    		LoadVPNSettingsCompleted(p_VPNSettingsCached, errors, showWindow, tries);
    	}
    	
    	/// <summary>
    	/// A non-null vpnSettings fills every VPN option and the trusted-network list. A null value
    	/// is handled through errors and tries in the same way as for locations, except that
    	/// reported errors reset the options to defaults instead of retrying.
    	/// </summary>
    	private void LoadVPNSettingsCompleted(VPNSettings vpnSettings, List<ServerError> errors, bool showWindow, int tries)
    	{
    		// Emptied before the try block, so each load starts from an empty network list, even
    		// when the load fails.
    		p_CategoryPanel.Networks.Clear();
			
            try
            {
        		if(vpnSettings != null)
        		{
        		    Global.LogEvent(GetType(), $"VPN settings loaded successfully: {vpnSettings}");
        		    
            		// VPNSettings
            		p_OptionSplitTunneling.Checked = vpnSettings.SplitTunneling;
            		p_OptionIPv6Protection.Checked = vpnSettings.IPv6Protection;
            		// AutoConnect values 0 to 3 select Off, WiFi, Untrusted and Always; each
            		// checked option also gets a drop shadow, and a value outside 0 to 3 leaves
            		// all four unchecked.
            		p_OptionOff.Checked            = vpnSettings.AutoConnect.Equals(0);
            		p_OptionOff.DropShadow         = p_OptionOff.Checked;
            		p_OptionWiFi.Checked           = vpnSettings.AutoConnect.Equals(1);
            		p_OptionWiFi.DropShadow        = p_OptionWiFi.Checked;
            		p_OptionUntrusted.Checked      = vpnSettings.AutoConnect.Equals(2);
            		p_OptionUntrusted.DropShadow   = p_OptionUntrusted.Checked;
            		p_OptionAlways.Checked         = vpnSettings.AutoConnect.Equals(3);
            		p_OptionAlways.DropShadow      = p_OptionAlways.Checked;
            		
            		// Each trusted network name becomes a clickable entry that is wired to
            		// NetworkClicked before it is added to the panel.
            		foreach(string trustedNetwork in vpnSettings.TrustedNetworks)
            		{
            			VirtualNetwork virtualNetwork = new VirtualNetwork(trustedNetwork);
            			
            			virtualNetwork.MouseClick += NetworkClicked;

        				virtualNetwork.UpdateFonts();
                        
        				p_CategoryPanel.Networks.Add(virtualNetwork);
        				
                        virtualNetwork.Invalidate();
            		}
            		
            		// VPNPlusSettings
            		p_OptionAds.Checked         = vpnSettings.VPNPlus.Equals(0);
            		// VPNPlus values 0 to 3 select Ads, Malware, Everything and Disabled in the
            		// same way, with a drop shadow on the checked option.
            		p_OptionAds.DropShadow      = p_OptionAds.Checked;
            		p_OptionMalware.Checked     = vpnSettings.VPNPlus.Equals(1);
            		p_OptionMalware.DropShadow  = p_OptionMalware.Checked;
            		p_OptionEverything.Checked  = vpnSettings.VPNPlus.Equals(2);
            		p_OptionEverything.DropShadow = p_OptionEverything.Checked;
            		p_OptionDisabled.Checked    = vpnSettings.VPNPlus.Equals(3);
            		p_OptionDisabled.DropShadow = p_OptionDisabled.Checked;
        		}
        		else
        		{
        			// As with locations, all errors are logged first and any Unauthorized_Request
        			// signs the user out.
        			Global.LogEvent(GetType(), $"Failure loading VPN settings, errors: {errors.Count}");
            		
            		bool unauthorized = false;            		
            		
        			foreach(ServerError error in errors)
        			{
        			    Global.LogEvent(GetType(), $"Error status: {error.Status}, Message: {error.Message}");
        			    
        				if(error.Status.Equals(StatusCodes.Unauthorized_Request))
        				{
        				    unauthorized = true;
        				}
        			}
        			
            		if(unauthorized)
            		{
            		    Global.LogEvent(GetType(), "Unauthorized request, logging out...");

            		    Logout();
            		    
                        return;
            		}
            		else if(errors.Count.Equals(0))
            		{
		                // The cache is still null on this path when the value came from
		                // LoadVPNSettings, so the repeated LoadVPNSettings call sends a new
		                // request rather than reusing it.
		                if(tries < Settings.Default.MaximumTries)
		                {
		                    tries++;
		                    
		                    Global.LogEvent(GetType(), $"Failure loading VPN settings {tries}/{Settings.Default.MaximumTries}, retrying in {Settings.Default.WaitTime} second(s)...");
                            
                            if(Settings.Default.WaitTime > 0)
                            {
                                Global.Wait(Settings.Default.WaitTime * 1000);
                            }
		                    
		                    LoadVPNSettings(showWindow, tries);
                            return;
		                }
		                else
		                {
		                    // Added only to the local list and surfaced as a debug alert; the
		                    // method returns before the VPN page is shown.
		                    ServerError error = new ServerError(StatusCodes.Unknown_Failure, "Failure loading VPN settings (something went wrong)");
		                    
		                    errors.Add(error);
		                    
                            if(p_DebugMode)
                            {
                                 debug_Add_Settings_Alert($"{error.Status}: {error.Message}", AlertSeverity.High);
                            }
                            
		                    System.Media.SystemSounds.Asterisk.Play();
		                    
		                    return;
		                }
            		}
            		else
            		{
            			// VPNSettings
            			p_OptionSplitTunneling.Checked = false;
            			// When the server reported errors, the options fall back to a default of
            			// Off for auto-connect and Disabled for VPNPlus, and the page is still
            			// shown below.
            			p_OptionIPv6Protection.Checked = false;
	        			p_OptionOff.Checked            = true;
	        			p_OptionOff.DropShadow         = true;
	        			p_OptionWiFi.Checked           = false;
	        			p_OptionWiFi.DropShadow        = false;
	        			p_OptionUntrusted.Checked      = false;
	        			p_OptionUntrusted.DropShadow   = false;
	        			p_OptionAlways.Checked         = false;
	        			p_OptionAlways.DropShadow      = false;
            			
            			// VPNPlusSettings
	        			p_OptionAds.Checked         = false;
	        			p_OptionMalware.Checked     = false;
	        			p_OptionEverything.Checked  = false;
            			p_OptionDisabled.Checked    = true;
            		}
        		}
            }
            catch(Exception e)
            {
                Global.LogEvent(GetType(), e, false, true, true);
            }
            
	        // Reached after success, after the error defaults, or after a caught exception.
	        if(showWindow)
	        {
	            ShowWindow(true);
	        }
	        
    		ShowAccountInfo(false, false, false, false);
    		ShowAlertsPanel(false, false, false, false);
    		ShowAntivirusSettings(false, false, false, false);
    		ShowVPNSettings(true, false, false, false, false, false, false);
    		
    		// Runs after the VPN page is shown, once the network list has been rebuilt or left
    		// empty.
    		UpdateTrustedNetworks();
    		
    		Invalidate();
    	}
        
		/// <summary>
		/// Validates the form, locks the login controls, sends credentials with retries on a worker
		/// thread, then passes the outcome to LoginCompleted. The 2FA dialog's ResultChanged passes
		/// the credentials with its code.
		/// </summary>
		private void Login(Credentials twoFACredentials = null)
		{
			// The network is refreshed before the form is validated; without a network the method
			// stops before touching any login control.
			UpdateNetwork(true, false);
			
			if(p_Network == null)
			{
				NoInternetConnection(true, false);
				
				return;
			}

            // The email is checked before the password, and each failing check shows only its own
            // tip and hides the other one.
            if(!Global.IsValidEmail(p_TextEmail.Text))
            {
				p_TipEmail.Text = "Invalid email address";
				// The tip is sized to a fifth of the control's width minus 30; a width of 1000
				// gives 170 pixels.
				p_TipEmail.Size = new Size((Width / 5) - 30, p_TipEmail.Size.Height);
				p_TipEmail.Visible = true;
				p_TipPassword.Visible = false;
				
                Invalidate();
                System.Media.SystemSounds.Asterisk.Play();
                
                return;
            }
            
			if(!Global.IsValidPassword(p_TextPassword.Text))
			{
				p_TipPassword.Text = "Password is too short";
				p_TipPassword.Size = new Size((Width / 5) - 30, p_TipPassword.Size.Height);
				p_TipPassword.Visible = true;
				p_TipEmail.Visible = false;
				
                Invalidate();
                System.Media.SystemSounds.Asterisk.Play();
                
                return;
            }
			
            Command          response               = null;
			LoginDataQL      loginData              = null;
			List<ServerError>                errors = new List<ServerError>();
			ServiceResponse<StatusCodes, LoginDataQL> result = null;
			bool                             invalidUsernamePassword = false;
			bool                             success = false;
			int                              tries   = 0;
			
			// Credentials from the 2FA dialog replace the typed email and password entirely.
			Credentials credentials = twoFACredentials ?? new Credentials
			{
			    username = p_TextEmail.Text,
			    password = p_TextPassword.Text
			};
			
            // The login controls are locked and the spinner is shown; this method does not unlock
            // them again.
            p_TextEmail.Enabled         = false;
            p_TextPassword.Enabled      = false;
            p_CheckShowPassword.Enabled = false;
            p_CheckStaySignedIn.Enabled = false;
            p_LinkForgotPassword.Enabled = false;
            p_ButtonLogin2.Visible      = false;
            p_LabelNoAccount.Enabled    = false;
            p_LinkTryFree.Enabled       = false;
            p_WheelLogin.Visible        = true;
            
            Global.LogEvent(GetType(), $"Logging in, E-mail: {p_TextEmail.Text}, Stay signed in: {p_CheckStaySignedIn.Checked}...");
            
            try
            {
                Task task = Task.Run(() =>
                {
                    while(true)
                    {
        	            // The credentials are serialized to JSON and sent again on every attempt.
        	            response = p_Communicator.SendCommand(CommandIDs.Login, ResponseIDs.Standby_SuccessFail, JsonConvert.SerializeObject(credentials)).Result;
        	            
        	            if(response != null)
        	            {
        	                success = response.ResponseID.Equals(ResponseIDs.Response1);
        	                result = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, LoginDataQL>>(response.Info);
        	                
        	                if(success)
        	                {
        	                    loginData = result.Data;
        	                    break;
        	                }
        	                else
        	                {
        	                    response = null;
        	                    loginData = null;
                                
                                // A Bad_Bearer_Token status or a spent retry count goes straight
                                // to the error path; any other failure is first checked for a
                                // password mismatch.
                                if((tries < Settings.Default.MaximumTries) && (result.Status != StatusCodes.Bad_Bearer_Token))
                                {
	                                foreach(ServerError error in result.Errors)
	                                {
	                                    // A username and password mismatch is final: tries is set
	                                    // to the maximum and the loop ends without another
	                                    // attempt.
	                                    if(error.Status.Equals(StatusCodes.Login_Failed_Username_Password_mismatch))
	                                    {
	                                        invalidUsernamePassword = true;
	                                        break;
	                                    }
	                                }
	                                
                                	if(invalidUsernamePassword)
                                	{
                                		errors = result.Errors;
			                            tries = Settings.Default.MaximumTries;
			                            
			                            System.Media.SystemSounds.Asterisk.Play();
                                    	
			                            break;
                                	}
                                    
		                            // The latest server errors are kept, so if later attempts
		                            // return null, the Null_Response error is added to this same
		                            // list.
		                            errors = result.Errors;
                                    
                                    tries++;
		                            
		                            Global.LogEvent(GetType(), $"Failure logging in: {tries}/{Settings.Default.MaximumTries}, retrying in {Settings.Default.WaitTime} second(s)...");
		                            
                                    if(Settings.Default.WaitTime <= 0)
                                    {
                                    	continue;
                                    }
                                    else
                                    {
	                                    Global.Wait(Settings.Default.WaitTime * 1000);
                                    	continue;
                                    }
                                }
                                else
                                {
                                    errors = result.Errors;
                                    
                                    if(p_DebugMode)
                                    {
                                        foreach(ServerError error in errors)
                                        {
                                             debug_Add_Settings_Alert($"{error.Status}: {error.Message}", AlertSeverity.High);
                                        }
                                    }
        	                        
                                    System.Media.SystemSounds.Asterisk.Play();
                                    break;
                                }
        	                }
        	            }
        	            else
        	            {
	                        // A null response uses the shared tries count, so failed attempts and
	                        // null responses together stay within MaximumTries.
	                        if(tries < Settings.Default.MaximumTries)
	                        {
	                            tries++;
	                            
	                            Global.LogEvent(GetType(), $"Login response is NULL: {tries}/{Settings.Default.MaximumTries}, retrying in {Settings.Default.WaitTime} second(s)...");
	                            
	                            if(Settings.Default.WaitTime > 0)
	                            {
	                                Global.Wait(Settings.Default.WaitTime * 1000);
	                            }
	                        }
	                        else
	                        {
                                errors.Add(new ServerError(StatusCodes.Null_Response, $"Login response is NULL, exceeded maximum tries ({Settings.Default.MaximumTries})"));
                                break;
	                        }
        	            }
                    }
                });
                
                // Pumps messages until the worker finishes; the locked controls above keep the
                // login form from being used during this wait.
                while(!task.IsCompleted)
                {
                    Application.DoEvents();
                }
            }
            catch(Exception e)
            {
                Global.LogEvent(GetType(), e, false, true, true);
            }
	        
			// loginData is non-null only when an attempt returned Response1. Every other outcome
			// arrives here as null plus errors. The control, disabled by the 2FA dialog's
			// ResultChanged, is re-enabled first, so the completion's dialogs take input.
			Enabled = true;
			LoginCompleted(loginData, errors, true);
		}

		/// <summary>
		/// Declared async void so it can await the dialogs; the outer catch also logs exceptions
		/// raised after an await, because nothing else observes them.
		/// </summary>
		private async void LoginCompleted(LoginDataQL loginData, List<ServerError> errors, bool animate)
		{
		    try
		    {
    			if(loginData != null)
    			{
    			    DateTime lastLoggedIn = Settings.Default.LastLoggedIn;
                    // True when the last login is more than a year old; a last login 13 months ago
                    // plus one year still lies in the past, so this is a first-time login.
                    bool    firstTimeLogin = (lastLoggedIn.AddYears(1) < DateTime.Now);
    
        			// The login data and timestamps are saved before the subscription lookup
        			// starts.
        			Settings.Default.LoginData       = JsonConvert.SerializeObject(loginData);
        			Settings.Default.LastLoggedIn    = DateTime.Now;
        			Settings.Default.FeaturesUpdated = DateTime.Now;
        			
        			SaveLocalSettings();
        			
        			Global.LogEvent(GetType(), $"Login successful, E-mail: {loginData.Email}, User ID: {loginData.Id}");
        			
                    AutoScroll = true;
                    
                    // The subscription lookup starts its own retry count at zero.
                    GetSubscriptionDetails(loginData, firstTimeLogin, animate, 0);
    			}
    			else
    			{
            		bool unauthorized           = false;
            		bool authyError             = false;
            		bool invalidPassword        = false;
        			bool userDetailsError       = false;
					
					// The flags are independent, so one error list can set several of them, and
					// their actions below then run in order.
					foreach(ServerError error in errors)
					{
	        		    switch(error.Status)
	        		    {
	        		        case StatusCodes.Unauthorized_Request:
	        		            unauthorized = true;
	        		            break;
	        		        case StatusCodes.Login_Failed_2FA_Authentication_Failed:
	        		            authyError = true;
	        		            break;
	        		        case StatusCodes.Login_Failed_Username_Password_mismatch:
	        		            invalidPassword = true;
	        		            break;
	        		        case StatusCodes.Current_User_Details_Failed:
	        		            userDetailsError = true;
	        		            break;
	        		    }
	        		}
	        		
	        		if(unauthorized)
	        		{
	        		    Global.LogEvent(GetType(), "Unauthorized request, logging out...");
	        		}
	        		
	        		if(authyError)
	        		{
	        		    Global.LogEvent(GetType(), "2FA authentication enabled, 2FA code required");
	        		    
	        		    // A code comes back through p_2FADialog_ResultChanged, which signs in
	        		    // again with it; a closed, escaped or timed-out dialog signs out below.
	        		    if(!string.IsNullOrEmpty(await p_2FADialog.Show()))
	        		    {
	        		        return;
	        		    }
	        		}
	        		
	        		if(invalidPassword)
	        		{
	        		    Global.LogEvent(GetType(), "Username and password mismatch");
	        		    
	        		    // The dialog is awaited, so the sign-out below waits until the user closes
	        		    // it.
	        		    await p_LoginDialog.Show("Invalid e-mail/password, please try again later or contact support.", "RensaRix", IconTypes.Error, "OK", "", "", true, true, true, 0, 1, 0);
	        		}
	        		
	        		if(userDetailsError)
	        		{
	        		    Global.LogEvent(GetType(), "Accesing user information failed");
	        		}
	        		
	        		// The generic dialog appears only when no recognized status was found; all
	        		// errors are logged for that case.
	        		if(!unauthorized && !authyError && !invalidPassword && !userDetailsError)
	        		{
	        		    Global.LogEvent(GetType(), $"Failure logging in, errors: {errors.Count}");
	        		    
			            foreach(ServerError error in errors)
                        {
                             Global.LogEvent(GetType(), $"Error status: {error.Status}, Message: {error.Message}");
                        }
	        		    
	        		    await p_LoginDialog.Show("Unable to log in, please try again later or contact support.", "RensaRix", IconTypes.Error, "OK", "", "", true, true, true, 0, 1, 0);
	        		}
	        		
                    // Every failure path ends signed out, including the unauthorized, cancelled 2FA and
                    // user-details cases.
                    Logout();
                }
            }
            catch(Exception e)
            {
                Global.LogEvent(GetType(), e, false, true, true);
            }
		}
    }
}
