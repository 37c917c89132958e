using System;
using System.Collections.Generic;
using Independentsoft.Exchange;
using Evtalor.Common;
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.ExchangeWebServices.Exceptions;
using Evtalor.ExchangeWebServices.Operations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.Enumerations;

namespace Evtalor.ExchangeWebServices.Folders
{
	/// <summary>
	/// Handles the locating and access of Exchange Public Folders.
	/// <para>
	/// An instance of a <see cref="PublicFolderAccess"/> uses its own instance of <see cref="EWSSettingsBase"/> with the
	/// <see cref="EWSSettingsBase.ReadPublicFolderInformation"/> flag set as required.  <see cref="PublicFolderAccessConfiguration"/>
	/// provides this by cloning the prevailing settings, as the main mailbox being processed may have this flag set to <c>false</c>.
	/// </para>
	/// </summary>
	public class PublicFolderAccess : IEWSObject
	{
		private readonly ADUser mUser;
		private readonly string mEmailAddress;
		private readonly EWSSettingsBase mSettings;
		private EWSServerCollection mServers;
		private Dictionary<string, Folder> mFolderLookup;

		public PublicFolderAccess(ADUser user, EWSSettingsBase settings)
		{
			mUser = user;
			mSettings = settings;
		}

		public PublicFolderAccess(string emailAddress, EWSSettingsBase settings)
		{
			mEmailAddress = emailAddress;
			mSettings = settings;
		}

		public GetFoldersResult GetPublicFolders()
		{
			GetFoldersResult retVal = null;
			var operation = new EWSOperation($"{nameof(PublicFolderAccess)}.{nameof(GetPublicFolders)}");
			using var block = new AuditedBlock(operation);

			block.WriteLine("Loading Public Folders...");

			try
			{
				// Servers are tried in order; the first that lists the root's child folders is
				// promoted to primary and ends the loop.
				EWSServerCollection servers = GetServers(true);
				var exceptions = new List<Exception>();

				foreach (EWSServer serverToUse in servers)
				{
					Service? serviceForImpersonation = serverToUse.GetServiceForImpersonation();

					try
					{
						var findFolderId = new StandardFolderId(StandardFolder.PublicFoldersRoot);

						Folder? folder = serviceForImpersonation.GetFolderWithRetry(findFolderId, false);

						FolderShape folderShape = FolderUtilities.GetShapeForFolders(false);

						FindFoldersResult findFoldersResult = serviceForImpersonation.FindChildFolders(folder, folderShape, FindFoldersFlags.None);

						if (findFoldersResult.Result == EWSCallResult.Success)
						{
							retVal = new GetFoldersResult(this, folder, findFoldersResult);

							SetLastUsedServer(serverToUse, serviceForImpersonation);
						}
						else if (findFoldersResult.Result == EWSCallResult.Cancelled)
						{
							retVal = new GetFoldersResult(this, folder, EWSCallResult.Cancelled);
						}
						else
						{
							// This really shouldn't happen, but here for completeness/safety!
							string resultValue = findFoldersResult.Result.ToEnglishName(false);
							throw new ApplicationException("Unexpected result from FolderUtilities.FindFolders(): " + resultValue);
						}

						// A cancelled result also ends the loop, so later servers are not tried
						// after the user cancels.
						break;
					}
					catch (Exception ex)
					{
						ApplicationLog.WriteFrameworkException(ex, operation);

						WebExceptionWrapper? webException = WebExceptionWrapper.FromException(ex);

						if (webException != null)
						{
							webException.WriteExtendedDetails(true);

							// An impersonation error stops the search at once, because other
							// servers would reject the same impersonated account.
							if (webException.IsImpersonationError(serviceForImpersonation))
							{
								retVal = new GetFoldersResult(this, null, EWSCallResult.ImpersonationError);
								break;
							}
						}

						// Other failures are collected, and only if no server succeeds do they all
						// go into a single failed result.
						exceptions.Add(ex);
					}
				}

				if (retVal == null)
				{
					retVal = new GetFoldersResult(this, null, exceptions);
				}
			}
			catch (NoEWSServersException noServers)
			{
				ApplicationLog.WriteFrameworkException(noServers, operation);

				retVal = new GetFoldersResult(this, null, noServers);
			}
			catch (Exception ex)
			{
				ApplicationLog.WriteFrameworkException(ex, operation, ExceptionLogLevel.Medium);

				retVal = new GetFoldersResult(this, null, ex);
			}
			finally
			{
				// retVal is set on every path above before this runs, including both catch blocks.
				string resultValue = retVal.Result.ToEnglishName(false);

				if (retVal.Result == EWSCallResult.Success)
				{
					block.SetMethodResult($"Success => Loaded {retVal.Folders.Count} Public Folder(s)");
				}
				else
				{
					if (retVal.Exceptions != null)
					{
						block.SetMethodResult($"{resultValue} => {retVal.Exceptions.Count} exception(s)");
					}
					else
					{
						block.SetMethodResult(resultValue);
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// Builds the path lookup once; a failed load leaves it null, so GetFolderFromPath falls
		/// back to searching live on each call.
		/// </summary>
		internal void InitialiseFolderLookup()
		{
			if (mFolderLookup == null)
			{
				GetFoldersResult foldersResult = GetPublicFolders();

				if (foldersResult.Result == EWSCallResult.Success)
				{
					var lookup = new Dictionary<string, Folder>();

					foreach (Folder folder in foldersResult.Folders)
					{
						List<Folder>? allFolders = this.GetChildFolders(folder, FolderUtilities.BuildFindFolderFlags(true, true)).GetAllFolders();

						if (allFolders != null)
						{
							foreach (Folder descendant in allFolders)
							{
								// Get everything in lower case so that our comparison in GetFolderFromPath is insensitive
								// ReSharper disable once SuggestVarOrType_Elsewhere
								string path = descendant.DeterminePath(allFolders, this).ToLowerInvariant();
								lookup.Add(path, descendant);
							}
						}
						else
						{
							return;
						}
					}

					mFolderLookup = lookup;
				}
			}
		}

		/// <summary>
		/// Finds a Public Folder at the specified path.  This uses a slightly different path/lookup
		/// logic to <see cref="FolderUtilities.GetFolderFromPath"/> in-as-much as the
		/// <paramref name="path"/> will be assumed from the root of the starting store and therefore
		/// will include the root component(s) in the path.  For example you should call this
		/// method with <c>Public Folders/All Public Folders/Folder Name</c> NOT just
		/// <c>All Public Folders/Folder Name</c> as you would for Exchange Mailbox Folder(s).
		/// </summary>
		/// <param name="path">The path to the folder to search, which will be expected to start
		/// with the Public Folders root (e.g. <c>Public Folders/All Public Folders/Folder Name</c>).
		/// </param>
		/// <returns>The location of the Public Folder, or <c>null</c> if it is not present at the
		/// specified <paramref name="path"/>.</returns>
		public Folder GetFolderFromPath(string path)
		{
			Guard.NotNull(nameof(path), path);

			Folder retVal = null;
			using var auditedBlock = new AuditedBlock(
				new EWSOperation($"{nameof(PublicFolderAccess)}.{nameof(GetFolderFromPath)}"));

			auditedBlock.WriteLine("Looking for Public Folder with path '{0}'...", path);

			try
			{
				// Once the lookup exists, a path missing from it returns null without asking the
				// server again.
				if (mFolderLookup != null)
				{
					// Get in lower case so that our comparison is insensitive
					string lowerCasePath = path.ToLowerInvariant();
					mFolderLookup.TryGetValue(lowerCasePath, out retVal);
				}
				else
				{
					// ReSharper disable once SuggestVarOrType_Elsewhere
					GetFoldersResult foldersResult = GetPublicFolders();

					// ReSharper disable once SuggestVarOrType_Elsewhere
					string[] pathComponents = ActiveDirectoryUtilities.SplitObjectPath(path);

					// Lookup in all folders
					retVal = FolderUtilities.GetFolderFromPath(foldersResult, pathComponents, 0);
				}
			}
			catch (Exception ex)
			{
				// Exceptions are logged and swallowed, so callers see a failure only as a null
				// result.
				auditedBlock.HandleFrameworkException(ex);
			}
			finally
			{
				if (retVal != null)
				{
					auditedBlock.SetMethodResult("Found Public Folder '{0}'", retVal.DisplayName);
				}
				else
				{
					auditedBlock.SetMethodResult("Failed to find the specified Public Folder");
				}
			}

			return retVal;
		}

		/// <summary>
		/// Finds a Public Folder at the specified path.  This uses a slightly different path/lookup
		/// logic to <see cref="FolderUtilities.GetFolderFromPath"/> in-as-much as the
		/// <paramref name="path"/> will be assumed from the root of the starting store and therefore
		/// will include the root component(s) in the path.  For example you should call this
		/// method with <c>Public Folders/All Public Folders/Folder Name</c> NOT just
		/// <c>All Public Folders/Folder Name</c> as you would for Exchange Mailbox Folder(s).
		/// </summary>
		/// <param name="path">The path to the folder to search, which will be expected to start
		/// with the Public Folders root (e.g. <c>Public Folders/All Public Folders/Folder Name</c>).
		/// </param>
		/// <returns>The location of the Public Folder, or <c>null</c> if it is not present at the
		/// specified <paramref name="path"/>.</returns>
		public Folder? GetFolderWithPermissions(string path)
		{
			Guard.NotNullEmptyOrWhitespace(nameof(path), path);

			// Obtain the Public Folder and then reload it to ensure it has the permissions

			Folder? folder = GetFolderFromPath(path);
			if (folder != null)
			{
				// The folder is loaded again through the interface, because the one found by path
				// may lack its permissions.
				return ((IEWSObject)this).GetFolderWithPermissions(folder);
			}

			return null;
		}

		/// <summary>
		/// Obtains a collection of Exchange Web Services Urls based on this <see cref="PublicFolderAccess"/>'s user or email address.
		/// </summary>
		public EWSServerCollection? GetServers(bool throwIfNoServersFound)
		{
			// Servers are resolved once and cached; a user takes precedence over an email address,
			// and a later call never throws even if the first found none.
			if (mServers == null)
			{
				if (mUser != null)
				{
					mServers = mUser.GetExchangeWebServicesServers(mSettings);
				}
				else if (mEmailAddress != null)
				{
					mServers = EWSUtilities.GetExchangeWebServicesServers(mEmailAddress, mSettings);
				}

				// With neither a user nor an email address, mServers stays null and this throws
				// only when asked to.
				if (throwIfNoServersFound && mServers.IsNullOrEmpty())
				{
					throw new NoEWSServersException(this, mServers);
				}
			}

			return mServers;
		}

		/// <summary>
		/// Gets the last used server for this <see cref="PublicFolderAccess"/>.
		/// </summary>
		public EWSServer? GetLastUsedServer()
		{
			return mServers?.GetPrimary();
		}

		/// <summary>
		/// Sets the last used server for this <see cref="PublicFolderAccess"/>.
		/// </summary>
		/// <param name="server">The <see cref="EWSServer"/> to promote to the primary.</param>
		/// <param name="service">The <see cref="Service"/> that was successfully used with the server using
		/// it for impersonated access.  If this service has a different Url to the associated <see cref="EWSServer"/>,
		/// the server's identity will be updated from it.</param>
		public void SetLastUsedServer(EWSServer server, Service service)
		{
			mServers?.SetPrimary(server);

			// If the service ended up at a different URL than the server's, the server adopts that
			// identity for later calls.
			if (server.HasRedirected(service))
			{
				server.UpdateIdentityFrom(service);
			}
		}

		string IEWSObject.DisplayName => "Public Folders";

		string IEWSObject.DisplayType => "Public Folder Access";
	}
}
