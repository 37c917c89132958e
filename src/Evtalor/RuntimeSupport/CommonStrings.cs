/*
 * Fixed English text shared across the suite: dialog button captions, licence prompts, beta and
 * support notices and placeholder values, plus one helper that builds a progress count. Every
 * member except the helper is a compile-time constant, so callers embed the text when they are
 * compiled.
 */
namespace Evtalor.RuntimeSupport
{
  using Evtalor.Common;

  public static class CommonStrings
  {
    public const string REFER_TO_USERS_GUIDE = "Please refer to the User’s Guide for more information.";

    public const string CONTACT_SUPPORT = "Please contact Evtalor Support for further assistance.";

    public const string ALL_RIGHTS_RESERVED = "All rights reserved";

    public const string BETA_RELEASE = "Beta Release";

    /// <summary>
    /// Verbatim string in which doubled quotes become single literal quotes; {0} is a string.Format
    /// placeholder for the product name and appears as literal braces if the text is shown
    /// unformatted.
    /// </summary>
    public const string BETA_RELEASE_DISCLAIMER = @"This is a beta release of {0}, which is undergoing final testing before official release, and is provided on an ""as-is"" and ""as-available"" basis. Evtalor Limited does not give any warranties or guarantees, whether express or implied, as to the suitability or usability of this software.";

    public const string PROXY_AUTHENICATION_ERROR = "Communication with the server failed due to a proxy authentication error.";

    /// <summary>
    /// The four licence messages end in a question, so they suit yes/no prompts that lead on to
    /// entering a new licence.
    /// </summary>
    public const string NO_LICENCE_PRESENT = "There is no license present for your software. Would you like to enter a new license?";

    public const string LICENCE_PENDING = "The license for your software is not yet valid. Would you like to enter a new license?";

    public const string LICENSE_EXPIRED = "The license for your software has expired. Would you like to enter a new license?";

    public const string LICENSE_INVALID_VERSION = "Your license is not valid for this version of the software. Would you like to enter a new license?";

    public const string WORKING_PLEASE_WAIT = "Working; please wait...";

    public const string COMPANY_WEBSITE_URL = "https://www.software-vendor.example";

    [System.Obsolete("Use FrameworkApplicationContext.Instance.GetRedirectURL(RedirectionLinks.ContactUs)")]
    public const string CONTACT_US_PAGE_URL = "https://www.software-vendor.example/company/contact/default.asp";

    [System.Obsolete("Use FrameworkApplicationContext.Instance.GetRedirectURL(RedirectionLinks.SupportSite)")]
    public const string SUPPORT_WEBSITE_URL = "https://www.software-vendor.example/support";

    /// <summary>
    /// The ampersand marks the next letter as the keyboard access key, so '&amp;OK' shows as OK
    /// with O as the mnemonic.
    /// </summary>
    public const string OK_BUTTON_TEXT = "&OK";

    public const string CLOSE_BUTTON_TEXT = "C&lose";

    public const string CANCEL_BUTTON_TEXT = "C&ancel";

    public const string YES_BUTTON_TEXT = "&Yes";

    public const string NO_BUTTON_TEXT = "&No";

    public const string ABORT_BUTTON_TEXT = "A&bort";

    public const string IGNORE_BUTTON_TEXT = "&Ignore";

    public const string RETRY_BUTTON_TEXT = "&Retry";

    public const string SAVE_BUTTON_TEXT = "&Save...";

    public const string HELP_BUTTON_TEXT = "&Help";

    /// <summary>
    /// UNKNOWN_VALUE is the bracketed form, the same text GetEndPointDescription returns when no
    /// remote end point is known.
    /// </summary>
    public const string UNKNOWN_NAME = "Unknown";

    public const string UNKNOWN_VALUE = "<Unknown>";

    /// <summary>
    /// Both counts go through FormatInEnglish and are joined with ' of ', so 3 and 10 give the
    /// formatted 3, then ' of ', then the formatted 10; nothing checks that the first count is
    /// within the second.
    /// </summary>
    public static string GetProgressMessage(int objectsProcessed, int totalObjects)
    {
      return $"{System.Int32Extensions.FormatInEnglish(objectsProcessed)} of {System.Int32Extensions.FormatInEnglish(totalObjects)}";
    }
  }
}
