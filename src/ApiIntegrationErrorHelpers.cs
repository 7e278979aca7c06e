/*
 * Copies a failed command response into MVC state. A business exception goes into TempData under
 * "FormError" in flattened form, and validation messages become model-state errors under the keys
 * the response gives. Each helper checks the status code itself, so a response with any other
 * status changes neither dictionary.
 */
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Profile.Core.Domain.Commands;
using Profile.Core.Domain.Enums;

namespace Profile.Core.ApiIntegration
{
    public static class ApiIntegrationErrorHelpers
    {
        public static void ParseCommandErrorResult(ICommandResponse commandResponse, ModelStateDictionary modelState, ITempDataDictionary tempData)
        {
            AddExceptions(commandResponse, tempData);
            AddModelStateErrors(commandResponse, modelState);
        }

        private static void AddExceptions(ICommandResponse commandResponse, ITempDataDictionary tempData)
        {
            if (commandResponse.StatusCode == CommandStatusCode.BusinessException)
            {
                tempData["FormError"] = commandResponse.Exception.ToFlatException();
            }
        }

        private static void AddModelStateErrors(ICommandResponse commandResponse, ModelStateDictionary modelState)
        {
            if (commandResponse.StatusCode == CommandStatusCode.ValidationError)
                foreach (var pair in commandResponse.ValidationMessages)
                    modelState.AddModelError(pair.Key, pair.Value);
        }
    }
}
