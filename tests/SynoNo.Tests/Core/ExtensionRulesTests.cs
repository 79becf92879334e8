/*
 * Pins two rules: how an object or dictionary becomes form key-value pairs, and which
 * ErrorResponse field GetMessage reports. Each test builds its inputs inline and shares no state.
 */
using System;
using System.Collections.Generic;
using SynoNo.Api.Response;
using SynoNo.Core.Extensions;
using Xunit;

namespace SynoNo.Tests.Core
{
    /// <summary>
    /// The form encoding and error reading that every API call rests on.
    /// </summary>
    public class ExtensionRulesTests
    {
        private class Form
        {
            public DateTime When { get; set; }
            public int[] Ids { get; set; }
            public string Name { get; set; }
        }

        [Fact]
        public void ToHttpCompatibleKeyValues_PassesDictionaryThrough_FormatsDates_RepeatsEnumerables()
        {
            var dict = new Dictionary<string, string> { ["grant_type"] = "password" };
            Assert.Equal(new[] { new KeyValuePair<string, string>("grant_type", "password") }, dict.ToHttpCompatibleKeyValues());

            var pairs = new Form { When = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc), Ids = new[] { 1, 2 }, Name = null }
                .ToHttpCompatibleKeyValues();

            // The date comes out in round-trip ISO 8601 form, each int in the array repeats the
            // Ids key in order, and the null Name stays as a null value rather than being dropped.
            Assert.Equal(new[]
            {
                new KeyValuePair<string, string>("When", "2020-01-02T03:04:05.0000000Z"),
                new KeyValuePair<string, string>("Ids", "1"),
                new KeyValuePair<string, string>("Ids", "2"),
                new KeyValuePair<string, string>("Name", null),
            }, pairs);
        }

        [Fact]
        public void ErrorResponse_GetMessage_TakesDescriptionThenErrorMessageThenMessage()
        {
            Assert.Equal("d", new ErrorResponse { ErrorDescription = "d", ErrorMessage = "e", Message = "m" }.GetMessage());
            // A whitespace-only description counts as absent, so ErrorMessage wins. With only
            // Error set the result is null, so Error itself is never reported.
            Assert.Equal("e", new ErrorResponse { ErrorDescription = " ", ErrorMessage = "e", Message = "m" }.GetMessage());
            Assert.Equal("m", new ErrorResponse { Message = "m" }.GetMessage());
            Assert.Null(new ErrorResponse { Error = "x" }.GetMessage());
        }
    }
}
