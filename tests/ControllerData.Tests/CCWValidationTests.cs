using System;
using System.Collections.Specialized;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Configuration;
using TorvaZa.ConnectedComponentsWorkbench.CCWInitAndValidate;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using Xunit;

namespace ControllerData.Tests
{
    // CCWValidation (093) runs the validators the configuration file (App.config) names for the object's type.
    public class CCWValidationTests
    {
        [Fact]
        public void Validate_gives_one_result_per_fault_with_its_message_and_members()
        {
            // Min 9 above Max 3 is the one fault PollingRangeValidator reports.
            var results = CCWValidation.Validate(new PollingRange { Min = 9, Max = 3 });

            var result = Assert.Single(results);
            Assert.Equal("Min 9 above Max 3", result.Message);
            // The validator passes a single key built by ValUtils.JoinMembers, and the result
            // gives it back as two member names.
            Assert.Equal(new[] { "Min", "Max" }, result.Members);
            // The tag comes from the validator's base constructor, not from the message.
            Assert.Equal("polling", result.Tag);
            Assert.Empty(result.NestedResults);
            Assert.Empty(CCWValidation.Validate(new PollingRange { Min = 1, Max = 3 }));
        }

        [Fact]
        public void Validate_rejects_a_null_target_and_finds_nothing_in_a_rule_set_not_configured()
        {
            Assert.Throws<ArgumentNullException>(() => CCWValidation.Validate(null));
            // No validator is configured for the "Online" rule set, so even the faulty range gives
            // no result.
            Assert.Empty(CCWValidation.Validate(new PollingRange { Min = 9, Max = 3 }, null, "Online"));
        }
    }

    public class PollingRange
    {
        public int Min { get; set; }

        public int Max { get; set; }
    }

    [ConfigurationElementType(typeof(CustomValidatorData))]
    public class PollingRangeValidator : Validator<PollingRange>
    {
        /// <summary>
        /// The attributes are not read. The custom validator element builds the validator through
        /// this constructor, so the constructor has to stay.
        /// </summary>
        public PollingRangeValidator(NameValueCollection attributes) : base(string.Empty, "polling")
        {
        }

        protected override string DefaultMessageTemplate
        {
            // The message is built in DoValidate, so the template is never used.
            get { return string.Empty; }
        }

        protected override void DoValidate(PollingRange objectToValidate, object currentTarget, string key, ValidationResults validationResults)
        {
            // Equal Min and Max pass.
            if (objectToValidate.Min > objectToValidate.Max)
            {
                LogValidationResult(validationResults, string.Format("Min {0} above Max {1}", objectToValidate.Min, objectToValidate.Max), currentTarget, ValUtils.JoinMembers("Min", "Max"));
            }
        }
    }
}
