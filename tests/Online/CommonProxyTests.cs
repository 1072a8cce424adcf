/*
 * Creates a user account through a Common proxy at the URL from UrlLocator.GetUnsecuredCommonUrl.
 * It then checks, through a second proxy at OnlineServiceStandIn.Url, that the returned password
 * is valid for that e-mail.
 */
using System;
using Alrato.Common.CommonService;
using Alrato.Common.UrlLocator;
using Xunit;

namespace Alrato.Tests.Online
{
    using Common = Alrato.Common.CommonService.Common;

    [Collection("Online")]
    public class CommonProxyTests
    {
        [Fact]
        public void ProxyAtTheUrlOfTheSettingCompletesACall()
        {
            var proxy = new Common();
            proxy.Url = new UrlLocator().GetUnsecuredCommonUrl();
            // A new GUID keeps the e-mail unique on every run.
            var email = "proxy-" + Guid.NewGuid().ToString("N") + "@example.com";

            var account = proxy.CreateUserAccount(new Credentials { Product = FsProduct.FinanceForAndroid }, email);

            // The account is known to the stand-in this test started.
            var standIn = new Common();
            standIn.Url = OnlineServiceStandIn.Url;
            Assert.True(standIn.AreCredentialsValid(new Credentials { Email = email, Password = account.Password, Product = FsProduct.FinanceForAndroid }));
        }
    }
}
