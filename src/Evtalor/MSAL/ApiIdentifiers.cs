using System;

namespace Evtalor.MSAL
{
	/// <summary>
	/// The APIs the product asks tokens for.
	/// </summary>
	public static class ApiIdentifiers
	{
		public enum Permission
		{
			EwsAccessAsApp
		}

		/// <summary>
		/// Application (client credential) permissions are asked for as the resource's ".default" scope.
		/// </summary>
		public static string ToApplicationScope(Permission permission)
		{
			switch (permission)
			{
				case Permission.EwsAccessAsApp: return "https://outlook.office365.com/.default";
				default: throw new ArgumentOutOfRangeException(nameof(permission));
			}
		}
	}
}
