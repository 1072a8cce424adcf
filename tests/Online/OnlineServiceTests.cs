/*
 * Tests the program's OnlineService against the OnlineServiceStandIn fixture in the "Online"
 * collection. The tests register an e-mail account and a company profile, sign in from a second
 * database, copy the profile down locally, and check that a test licence is refused. Register
 * creates the account and registers the profile in two separate transactions on the same session,
 * so the profile step works on an account that is already finished. The licence test writes a
 * serialized template list into the fixture's DataFolder before it opens a database or calls the
 * service.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Alrato.Common.CommonService;
using Alrato.Common.Exceptions;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Services;
using Alrato.Tests.Support;
using Xunit;

namespace Alrato.Tests.Online
{
    using OnlineService = Alrato.Ff.Core.Services.OnlineService;

    /// <summary>
    /// The program's OnlineService (Core) against the stand-in of the online service.
    /// </summary>
    [Collection("Online")]
    public class OnlineServiceTests
    {
        /// <summary>
        /// xUnit passes this fixture in through the constructor. It is also the folder owner that
        /// the licence test writes its template file into.
        /// </summary>
        readonly OnlineServiceStandIn standIn;

        public OnlineServiceTests(OnlineServiceStandIn standIn)
        {
            this.standIn = standIn;
        }

        /// <summary>Registers a new e-mail account and a company profile for it, as the registration wizard does.</summary>
        static CompanyProfile Register(FfDatabase db, string email, string name)
        {
            // Both steps go through the database's own OnlineService and session. The profile
            // therefore belongs to the FfDatabase that the caller passed in.
            var online = db.Service<OnlineService>();
            FsAccount account = null;
            CompanyProfile profile = null;
            // The account is created in a transaction of its own. It is complete before
            // RegisterCompanyProfile receives it in the second transaction.
            db.Session.ExecTransactionally(delegate {
                account = online.CreateEmailAccount(email);
            });
            db.Session.ExecTransactionally(delegate {
                // The name, the postal code and the UnitedKingdom country given here are what the
                // read-back test compares once the profile has come back from the service.
                profile = online.RegisterCompanyProfile(account, db.Service<LocalizationService>().UnitedKingdom,
                    name, "1 High Street", "", "AB1 2CD", "London", "01234 567890", "office@example.com", null);
            });
            return profile;
        }

        static string NewEmail()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each call yields a new
            // address. Repeated runs against the same service therefore never meet an account that
            // already exists.
            return "online-" + Guid.NewGuid().ToString("N") + "@example.com";
        }

        [Fact]
        public void AccountAndCompanyProfileAreCreatedAndReadBack()
        {
            var email = NewEmail();
            string password;
            int number;
            using (var db = new FfDatabase())
            {
                var profile = Register(db, email, "Online Ltd");
                // The password and number are read while the first database is still open. The
                // second database only has the e-mail, the password and this number to go on.
                password = profile.FsAccount.Password;
                number = profile.Number;
            }

            // Another database signs in with the account and takes the profile over from the service.
            using (var db = new FfDatabase())
            {
                var online = db.Service<OnlineService>();
                CompanyProfile profile = null;
                // Sign-in, listing and the local copy run in one transaction. Single throws unless
                // the account has exactly one online profile, and that holds because the e-mail
                // was just created.
                db.Session.ExecTransactionally(delegate {
                    var account = online.SignIn(email, password);
                    var data = account.GetOnlineCompanyProfiles(true).Single();
                    profile = online.CreateCompanyProfileLocally(account, data);
                });

                Assert.Equal(email, profile.FsAccount.Email);
                Assert.Equal(number, profile.Number);
                Assert.Equal("Online Ltd", profile.Name);
                Assert.Equal("AB1 2CD", profile.Address.PostalCode);
                // Assert.Same checks that the country resolves to this second database's own
                // UnitedKingdom object, not merely an equal value.
                Assert.Same(db.Service<LocalizationService>().UnitedKingdom, profile.Country);
            }
        }

        /// <summary>
        /// The template file is written before the database is opened and before TryGetTestLicense
        /// is called. Its Trial flag is what the thrown exception is compared with.
        /// </summary>
        [Fact]
        public void LicenceRequestIsRefusedWithLicenseIsDenied()
        {
            // An operator's free trial template in the stand-in's data folder.
            using (var stream = File.Create(Path.Combine(standIn.DataFolder, "templates.xml")))
                new XmlSerializer(typeof(LicenseTemplateData[])).Serialize(stream, new[] {
                    new LicenseTemplateData { Id = 7, Price = 0, Trial = true, ValidUntilCalculated = DateTime.Today.AddDays(30) }
                });

            using (var db = new FfDatabase())
            {
                var profile = Register(db, NewEmail(), "Refused Ltd");

                // TryGetTestLicense must throw rather than return. The exception reports Trial as
                // true, matching the template, and the profile is left with no licences at all.
                var denied = Assert.Throws<LicenseIsDeniedException>(() => db.Service<OnlineService>().TryGetTestLicense(profile));
                Assert.True(denied.Trial);
                Assert.Empty(profile.Licenses.Cast<License>());
            }
        }
    }
}
