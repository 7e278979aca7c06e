/*
 * Tests how ParseCommandErrorResult turns a command response into MVC state. Validation messages
 * become ModelState errors keyed by field, and a business exception becomes one flattened message
 * under TempData "FormError". A success status adds nothing, even when errors are present. Each
 * test builds fresh ModelState and TempData through Parse and inspects them afterwards.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Profile.Core.Domain.Commands;
using Profile.Core.Domain.Enums;

namespace Profile.Core.ApiIntegration.Tests
{
    public class ApiIntegrationErrorHelpersTests
    {
        /// <summary>
        /// Loads an empty set and saves nothing, so TempDataDictionary works without session or
        /// cookie storage.
        /// </summary>
        private sealed class MemoryTempDataProvider : ITempDataProvider
        {
            public IDictionary<string, object> LoadTempData(HttpContext context) => new Dictionary<string, object>();
            public void SaveTempData(HttpContext context, IDictionary<string, object> values) { }
        }

        private static (ModelStateDictionary, TempDataDictionary) Parse(CommandResponse response)
        {
            var modelState = new ModelStateDictionary();
            var tempData = new TempDataDictionary(new DefaultHttpContext(), new MemoryTempDataProvider());
            ApiIntegrationErrorHelpers.ParseCommandErrorResult(response, modelState, tempData);
            return (modelState, tempData);
        }

        [Fact]
        public void BusinessException_GoesToTempDataFlattened()
        {
            // The inner exception's message must also reach FormError, which shows that the whole
            // exception chain is flattened and not just the outer message.
            var (modelState, tempData) = Parse(new CommandResponse
            {
                StatusCode = CommandStatusCode.BusinessException,
                Exception = new InvalidOperationException("Note exists.", new Exception("Duplicate text."))
            });

            // FormError must be stored as a string, not as the exception object.
            var formError = Assert.IsType<string>(tempData["FormError"]);
            Assert.Contains("Note exists.", formError);
            Assert.Contains("Duplicate text.", formError);
            Assert.True(modelState.IsValid);
        }

        [Fact]
        public void ValidationError_AddsEachMessageToModelState()
        {
            var (modelState, tempData) = Parse(new CommandResponse
            {
                StatusCode = CommandStatusCode.ValidationError,
                ValidationMessages = new() { ["Text"] = "Text is required.", ["Tag"] = "Tag is too long." }
            });

            Assert.Equal("Text is required.", Assert.Single(modelState["Text"]!.Errors).ErrorMessage);
            Assert.Equal("Tag is too long.", Assert.Single(modelState["Tag"]!.Errors).ErrorMessage);
            Assert.False(tempData.ContainsKey("FormError"));
        }

        [Fact]
        public void Success_AddsNothing()
        {
            // StatusCode stays at its default, Success, so the Exception and ValidationMessages
            // set here must be ignored.
            var (modelState, tempData) = Parse(new CommandResponse
            {
                Exception = new Exception("ignored"),
                ValidationMessages = new() { ["Text"] = "ignored" }
            });

            Assert.Equal(0, modelState.Count);
            Assert.Empty(tempData);
        }
    }
}
