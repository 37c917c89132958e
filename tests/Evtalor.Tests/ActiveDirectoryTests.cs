using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Evtalor.ExceptionHandling;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.Enumerations;
using Xunit;

namespace Evtalor.Tests
{
    /// <summary>
    /// Starts the Active Directory stand-in (stubs/ActiveDirectory/start-slapd.sh: Debian's slapd on 127.0.0.1)
    /// for the tests of part 022, and stops it afterwards.
    /// </summary>
    public sealed class DirectoryServerFixture : IDisposable
    {
        private readonly string _pid;

        public DirectoryServerFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var script = Path.Combine(Path.GetDirectoryName(SourceFile()), "..", "..", "stubs", "ActiveDirectory", "start-slapd.sh");
            var start = new ProcessStartInfo("/bin/sh", "\"" + script + "\" " + Port + " 600")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (var process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadLine();
                var error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, "start-slapd.sh failed (are slapd and ldap-utils installed?): " + error);
                _pid = output.Split(' ')[1];
            }

            // The setting of the code's own: a custom search root naming the server and the domain.
            Search = new ADSearchConfiguration("LDAP://127.0.0.1:" + Port + "/DC=evtalor,DC=test");
        }

        public int Port { get; }

        public ADSearchConfiguration Search { get; }

        public void Dispose()
        {
            using (var kill = Process.Start("kill", _pid))
            {
                kill.WaitForExit();
            }
        }

        private static string SourceFile([CallerFilePath] string path = "") => path;
    }

    public class ActiveDirectoryTests : IClassFixture<DirectoryServerFixture>
    {
        private const string AliceDN = "CN=Alice Archer,OU=Staff,DC=evtalor,DC=test";
        private readonly DirectoryServerFixture _server;

        public ActiveDirectoryTests(DirectoryServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void Users_are_found_by_name_with_their_mapped_properties()
        {
            var users = ActiveDirectoryUtilities.SearchForUsers(_server.Search, "Ali", null, null, 0, corePropertiesOnly: false);

            var alice = Assert.Single(users);
            Assert.Equal(0, users.PopulateErrorCount);
            Assert.Equal("Alice Archer", alice.Name);
            Assert.Equal("alice.archer@evtalor.test", alice.Mail);
            Assert.Equal("aarcher", alice.AccountName);
            Assert.Equal("aarcher@evtalor.test", alice.UserPrincipalName);
            Assert.Equal("Sales Manager", alice.JobTitle);
            Assert.Equal("Sales", alice.Department);
            Assert.Equal("evtalor.test", alice.DomainName);
            Assert.Equal(AliceDN, alice.DistinguishedName, ignoreCase: true);
        }

        [Fact]
        public void Users_are_found_by_a_raw_filter()
        {
            var users = ADUser.GetUsers(_server.Search, "(department=Sales)", null, 0, corePropertiesOnly: true);

            Assert.Equal(new[] { "Alice Archer", "Bob Baker" }, users.Select(u => u.Name).OrderBy(n => n));
        }

        [Fact]
        public void A_user_is_resolved_by_email_address_and_by_user_principal_name()
        {
            var byMail = Assert.Single(ActiveDirectoryUtilities.SearchForUsers(_server.Search, "alice.archer@evtalor.test", null, null, 0, true));
            var byName = ADUser.GetUserFromName("aarcher@evtalor.test", _server.Search);

            Assert.Equal("Alice Archer", byMail.Name);
            Assert.Equal("alice.archer@evtalor.test", byName.Mail);
        }

        [Fact]
        public void Groups_dynamic_lists_and_organisational_units_are_searched()
        {
            var sales = Assert.Single(ActiveDirectoryUtilities.SearchForGroups(_server.Search, "Sa", null, false, null, 0, true));
            var all = ActiveDirectoryUtilities.SearchForGroups(_server.Search, null, null, true, null, 0, true);
            var unit = Assert.Single(ActiveDirectoryUtilities.SearchForOrganizationalUnits(_server.Search, "Sta", null, 0));

            Assert.Equal("sales@evtalor.test", sales.Mail);
            Assert.Equal(new[] { "All Staff" }, all.Where(g => g.IsDynamicDistributionList).Select(g => g.Name));
            Assert.Equal("Staff OU", unit.Description);
        }

        [Fact]
        public void Query_based_group_membership_is_decided_by_the_groups_query()
        {
            var rule = new QueryBasedGroup("Sales rule", "CN=Sales rule", Guid.NewGuid(), "(&(objectClass=user)(department=Sales))", null, _server.Search);
            var users = ActiveDirectoryUtilities.SearchForUsers(_server.Search, null, null, null, 0, true);

            Assert.Equal(TripleState.True, users.Single(u => u.AccountName == "aarcher").IsMemberOfQBG(rule));
            Assert.Equal(TripleState.False, users.Single(u => u.AccountName == "ccole").IsMemberOfQBG(rule));
        }

        [Fact]
        public void A_search_that_matches_nothing_gives_an_empty_result()
        {
            Assert.Empty(ActiveDirectoryUtilities.SearchForUsers(_server.Search, "zz", null, null, 0, true));
            Assert.Null(ADUser.GetUserFromName("nobody", _server.Search));
        }

        [Fact]
        public void A_bad_filter_reaches_the_caller_as_the_directory_error()
        {
            var error = Assert.ThrowsAny<Exception>(() => ADUser.GetUsers(_server.Search, "(&(objectClass=user)", null, 0, true));

            Assert.Contains("Filter Error", error.Message);
        }

        [Fact]
        public void Computer_names_are_matched_on_their_dollar_account_name()
        {
            var details = DomainObjectDetails.GetObjectDetails(@"EVTALOR\ESMHOST", DomainObjectDetails.ObjectType.Computer);

            Assert.Equal("EVTALOR", details.DomainName);
            Assert.Equal("(sAMAccountName=ESMHOST$)", details.BuildFilterFromName());
            Assert.Equal("(sAMAccountName=Sales)", ActiveDirectoryUtilities.BuildFilterFromName("Sales", DomainObjectDetails.ObjectType.Group));
        }
    }
}
