/*
 * Runs the directory search, lookup and filter-building calls of the runtime support library
 * against a live LDAP server on the loopback address. DirectoryServerFixture starts that server
 * through a shell script, once per test class. It gives each test the server's port and the LDAP
 * search configuration, and points the default-domain search at the server through an environment
 * variable. Its Dispose kills the server's process. Each test checks results against the
 * directory's seeded users, groups, organisational units and Exchange configuration, and the Names
 * helper compares sets of names without regard to order.
 */
using System;
using System.Collections.Generic;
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
        /// <summary>
        /// Process id of the server, taken from the script's first output line; Dispose passes it
        /// to kill.
        /// </summary>
        private readonly string _pid;

        public DirectoryServerFixture()
        {
            // Binding to port 0 lets the OS choose a free port; the listener is stopped at once so
            // the server can bind that same number.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // CallerFilePath gives the path of this source file, so the script is found two
            // folders above the test project's source folder, whatever folder the tests run from.
            var script = Path.Combine(Path.GetDirectoryName(SourceFile()), "..", "..", "stubs", "ActiveDirectory", "start-slapd.sh");
            var start = new ProcessStartInfo("/bin/sh", "\"" + script + "\" " + Port + " 600")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (var process = Process.Start(start))
            {
                // Only the first line of standard output is read. Standard error is then read to
                // its end, which returns once the script closes it, and only after that is the
                // exit code checked.
                var output = process.StandardOutput.ReadLine();
                var error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, "start-slapd.sh failed (are slapd and ldap-utils installed?): " + error);
                // The process id is the second space-separated word of that line: a first line
                // whose words are "x" and "4242" gives "4242".
                _pid = output.Split(' ')[1];
            }

            // The domain controller of the System.DirectoryServices stand-in (stubs/DirectoryServices), where the code's default
            // search (the current domain over LDAP) goes.
            Environment.SetEnvironmentVariable("EVTALOR_DOMAIN_CONTROLLER", "127.0.0.1:" + Port);
        }

        public int Port { get; }

        /// <summary>
        /// Each access returns ADSearchConfiguration.LDAP, the mode the tests pass to the search
        /// calls.
        /// </summary>
        public ADSearchConfiguration Search => ADSearchConfiguration.LDAP;

        public void Dispose()
        {
            // Runs kill with the stored id and waits for the kill command itself to finish.
            using (var kill = Process.Start("kill", _pid))
            {
                kill.WaitForExit();
            }
        }

        /// <summary>
        /// The default argument is filled at the call site through CallerFilePath, so callers pass
        /// nothing.
        /// </summary>
        private static string SourceFile([CallerFilePath] string path = "") => path;
    }

    /// <summary>
    /// xUnit builds one DirectoryServerFixture for all tests in this class and disposes it after
    /// the last one, so they share one server and its data.
    /// </summary>
    public class ActiveDirectoryTests : IClassFixture<DirectoryServerFixture>
    {
        /// <summary>
        /// DN of the first seeded user; the DN assertion ignores case.
        /// </summary>
        private const string AliceDN = "CN=Alice Archer,OU=Staff,DC=evtalor,DC=test";
        private readonly DirectoryServerFixture _server;

        public ActiveDirectoryTests(DirectoryServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void Users_are_found_by_name_with_their_mapped_properties()
        {
            // A name fragment is enough: it finds exactly one user, and the result's
            // PopulateErrorCount is 0.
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
        public void Users_are_found_by_a_raw_filter_with_disabled_accounts_excluded()
        {
            var enabledOnly = new ADFilteringConfiguration { ExcludeDisabledAccounts = true };

            // The same raw LDAP filter matches three users. With ExcludeDisabledAccounts set only
            // two remain, so the third seeded account is disabled.
            Assert.Equal(new[] { "Alice Archer", "Bob Baker", "Carol Cole" }, Names(ADUser.GetUsers(_server.Search, "(company=Evtalor Test)", null, 0, corePropertiesOnly: true)));
            Assert.Equal(new[] { "Alice Archer", "Bob Baker" }, Names(ADUser.GetUsers(_server.Search, "(company=Evtalor Test)", enabledOnly, 0, corePropertiesOnly: true)));
        }

        [Fact]
        public void A_user_is_resolved_by_email_address_user_principal_name_and_DN_with_its_identifier_and_SIDs()
        {
            // Three lookup paths must agree on the user's identifier and SIDs: free-text search by
            // address, GetUserFromName by user principal name, and GetUserFromDistinguishedName.
            var byMail = Assert.Single(ActiveDirectoryUtilities.SearchForUsers(_server.Search, "alice.archer@evtalor.test", null, null, 0, true));
            var byName = ADUser.GetUserFromName("aarcher@evtalor.test", _server.Search);
            var byDN = ADUser.GetUserFromDistinguishedName(AliceDN);

            foreach (ADUser alice in new[] { byMail, byName, byDN })
            {
                Assert.Equal("alice.archer@evtalor.test", alice.Mail);
                Assert.Equal(new Guid("6b1f0d3e-0000-4000-8000-000000000006"), alice.Identifier);
                Assert.Equal("S-1-5-21-1111-2222-3333-1104", alice.Sid);
                // The domain SID is the user's SID without its last part: ...-3333-1104 gives
                // ...-3333.
                Assert.Equal("S-1-5-21-1111-2222-3333", alice.DomainSid);
            }
        }

        [Fact]
        public void A_users_groups_hold_the_primary_group_and_a_groups_members_the_nested_groups_members()
        {
            ADUser bob = ADUser.GetUserFromName("bbaker@evtalor.test", _server.Search);
            ADGroup sales = Assert.Single(ActiveDirectoryUtilities.SearchForGroups(_server.Search, "Sales", null, false, null, 0, true));

            // With the first flag false, only direct groups come back, and these include the
            // primary group. Set to true, it adds the group reached through nesting. The same flag
            // on GetMembers adds the member reached through a nested group.
            Assert.Equal(new[] { "Domain Users", "Managers" }, Names(bob.GetGroups(_server.Search, false, true)));
            Assert.Equal(new[] { "Domain Users", "Managers", "Sales" }, Names(bob.GetGroups(_server.Search, true, true)));
            Assert.Equal(new[] { "Alice Archer" }, Names(sales.GetMembers(false, true)));
            Assert.Equal(new[] { "Alice Archer", "Bob Baker" }, Names(sales.GetMembers(true, true)));
        }

        [Fact]
        public void Exchange_servers_and_a_users_mailbox_database_come_from_the_configuration_partition()
        {
            // The server is found by domain name, and the mailbox database by the user fetched
            // through its DN.
            ExchangeServer server = Assert.Single(ExchangeServer.GetExchangeServers("evtalor.test"));
            MailboxDatabase database = MailboxDatabase.GetUserMailboxDatabase(ADUser.GetUserFromDistinguishedName(AliceDN));

            Assert.Equal("EXCH01", server.Name);
            Assert.Equal(new Version(15, 2, 1118, 7), server.Version);
            Assert.Equal("Mailbox Database 01", database.DisplayName);
            Assert.Equal("EXCH01", database.GetServerName());
        }

        [Fact]
        public void Groups_dynamic_lists_and_organisational_units_are_searched()
        {
            var sales = Assert.Single(ActiveDirectoryUtilities.SearchForGroups(_server.Search, "Sa", null, false, null, 0, true));
            // A null name with the third argument true lists every group, dynamic distribution
            // lists included; exactly one of them is dynamic.
            var all = ActiveDirectoryUtilities.SearchForGroups(_server.Search, null, null, true, null, 0, true);
            var unit = Assert.Single(ActiveDirectoryUtilities.SearchForOrganizationalUnits(_server.Search, "Sta", null, 0));

            Assert.Equal("sales@evtalor.test", sales.Mail);
            Assert.Equal(new[] { "All Staff" }, all.Where(g => g.IsDynamicDistributionList).Select(g => g.Name));
            Assert.Equal("Staff OU", unit.Description);
        }

        [Fact]
        public void Query_based_group_membership_is_decided_by_the_groups_query()
        {
            // The group's membership is its LDAP filter, matched against each user: the user in
            // the Sales department is in, and the other checked user is out.
            var rule = new QueryBasedGroup("Sales rule", "CN=Sales rule", Guid.NewGuid(), "(&(objectClass=user)(department=Sales))", null, _server.Search);
            var users = ActiveDirectoryUtilities.SearchForUsers(_server.Search, null, null, null, 0, true);

            Assert.Equal(TripleState.True, users.Single(u => u.AccountName == "aarcher").IsMemberOfQBG(rule));
            Assert.Equal(TripleState.False, users.Single(u => u.AccountName == "ccole").IsMemberOfQBG(rule));
        }

        [Fact]
        public void A_search_that_matches_nothing_gives_an_empty_result()
        {
            Assert.Empty(ActiveDirectoryUtilities.SearchForUsers(_server.Search, "zz", null, null, 0, true));
            // An unmatched search gives an empty collection, while the single-user lookup gives
            // null rather than throwing.
            Assert.Null(ADUser.GetUserFromName("nobody", _server.Search));
        }

        [Fact]
        public void A_bad_filter_reaches_the_caller_as_the_directory_error()
        {
            // The filter lacks its closing parenthesis; the directory's error reaches the caller
            // as an ArgumentException that carries the directory's message.
            var error = Assert.Throws<ArgumentException>(() => ADUser.GetUsers(_server.Search, "(&(objectClass=user)", null, 0, true));

            Assert.EndsWith("search filter is invalid.", error.Message);
        }

        [Fact]
        public void Computer_names_are_matched_on_their_dollar_account_name()
        {
            // The DOMAIN\name form is split into domain and name. For a computer, the filter
            // matches the account name with a trailing $; a group's name is used as it stands.
            var details = DomainObjectDetails.GetObjectDetails(@"EVTALOR\ESMHOST", DomainObjectDetails.ObjectType.Computer);

            Assert.Equal("EVTALOR", details.DomainName);
            Assert.Equal("(sAMAccountName=ESMHOST$)", details.BuildFilterFromName());
            Assert.Equal("(sAMAccountName=Sales)", ActiveDirectoryUtilities.BuildFilterFromName("Sales", DomainObjectDetails.ObjectType.Group));
        }

        /// <summary>
        /// Names are sorted so that assertions do not depend on the order in which results come
        /// back.
        /// </summary>
        private static IEnumerable<string> Names(IEnumerable<ADObjectBase> objects) => objects.Select(o => o.Name).OrderBy(n => n);
    }
}
