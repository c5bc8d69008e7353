using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Xunit;

namespace RemoteDesktopManager.Tests
{
    [Collection("ConnectionManager")]
    public class PasswordComplexityTests : IDisposable
    {
        private readonly DataSourceSettings settings = ConnectionManager.DataSourceSettings;

        private readonly IPasswordComplexityService service = new PasswordComplexityService();

        public PasswordComplexityTests()
        {
            CoreServices.Initialize();
            ServiceContainer.Register(typeof(IPasswordComplexityService), service);
            ServiceContainer.Register(typeof(IPasswordTemplateService), new PasswordTemplateService());
            settings.PasswordConfigurationTemplates.Add(new PasswordConfiguration
            {
                ID = "strong", Name = "Strong", Mode = PasswordGeneratorMode.Basic, Length = 10,
                IncludeLowerCase = true, LowerCaseMin = 1, IncludeUpperCase = true, UpperCaseMin = 2,
                IncludeDigits = true, DigitsMin = 2, IncludeSpecialChar = true, SpecialCharMin = 1
            });
            settings.PasswordComplexities.Add(new PasswordComplexity { ID = "pin", Name = "PIN", MinimumLengthCount = 4, MinimumNumericCount = 4 });
            settings.DefaultPasswordTemplate = "strong";
        }

        public void Dispose()
        {
            settings.PasswordConfigurationTemplates.Clear();
            settings.PasswordComplexities.Clear();
            settings.DefaultPasswordTemplate = null;
        }

        [Theory]
        [InlineData("strong", "AbCd12!xyz", true)]
        [InlineData("strong", "abcd12!xyz", false)]
        [InlineData("strong", "AB12!x", false)]
        [InlineData("pin", "0451", true)]
        [InlineData("pin", "04a1", false)]
        public void PasswordsAreCheckedAgainstTheRulesOfATemplateOrOfTheDataSource(string id, string password, bool valid)
        {
            var rule = ServiceContainer.Resolve<IPasswordComplexityService>().GetPasswordComplexity(id);

            Assert.Equal(id, rule.ID);
            Assert.Equal(valid, service.CheckPasswordComplexity(password, rule));
        }

        [Fact]
        public void TheDefaultTemplateGivesTheRuleAndACustomEntryItsOwn()
        {
            Assert.Equal(10, service.GetDefaultPasswordComplexity().MinimumLengthCount);
            var basic = service.PasswordTemplateToDefaultComplexity(settings.PasswordConfigurationTemplates[0]);
            Assert.Equal(new[] { 10, 1, 2, 2, 1 }, new[] { basic.MinimumLengthCount, basic.MinimumLowerCaseCount, basic.MinimumUpperCaseCount, basic.MinimumNumericCount, basic.MinimumSymbolCount });
            Assert.Null(service.PasswordTemplateToDefaultComplexity(new PasswordConfiguration { Mode = PasswordGeneratorMode.Advanced }));

            var custom = new Connection { ConnectionType = ConnectionType.SSH };
            custom.Security.PasswordComplexityId = "$CUSTOM$";
            custom.Security.PasswordComplexityCustomMinimumLength = 6;
            var rule = service.ResolvePasswordComplexity(custom, service.GetPasswordComplexity("$CUSTOM$"), true);
            Assert.True(service.CheckPasswordComplexity("abcdef", rule));
            Assert.False(service.CheckPasswordComplexity("abcde", rule));
            Assert.Contains("6", service.GetPasswordComplexityRuleDetails(custom));
        }

        [Fact]
        public void LocalTemplatesAreRefusedToTheFreeEdition()
        {
            var templates = ServiceContainer.Resolve<IPasswordTemplateService>();
            bool free = RegistrationManager.IsFreeEdition;
            try
            {
                RegistrationManager.IsFreeEdition = false;
                Assert.True(templates.HasLocalAccess);
                RegistrationManager.IsFreeEdition = true;
                Assert.False(templates.HasLocalAccess);
                Assert.False(templates.HasAccess);
            }
            finally
            {
                RegistrationManager.IsFreeEdition = free;
            }
        }
    }
}
