/*
 * Round-trips a service response list through Serializer, out to text and back, and checks that
 * the result code, message, timestamp and the single user's name and email all come back equal.
 * This shows that the wire format keeps both a response's own fields and its list items.
 */
using System;
using System.Collections.Generic;
using Field.Service;
using RalsaRo.Xml;
using Xunit;

namespace Field.Tests.Field
{
    public class ServiceWireFormatTests
    {
        [Fact]
        public void ResponseListSurvivesTheWireFormat()
        {
            var response = new ResponseListAPP_AddressBookUser
            {
                Result = RemoteResponseExecutionResultEnum.Success,
                Value = new List<APP_AddressBookUser> { new APP_AddressBookUser { Name = "Ada", Email = "ada@example.test" } },
                Message = "ok",
                TimeStamp = new DateTime(2021, 3, 5, 14, 30, 0),
            };

            var serializer = new Serializer();
            var back = serializer.Deserialize<ResponseListAPP_AddressBookUser>(serializer.SerializeToString(response));

            Assert.Equal(RemoteResponseExecutionResultEnum.Success, back.Result);
            Assert.Equal("ok", back.Message);
            Assert.Equal(response.TimeStamp, back.TimeStamp);
            var user = Assert.Single(back.Value);
            Assert.Equal("Ada", user.Name);
            Assert.Equal("ada@example.test", user.Email);
        }
    }
}
