/*
 * Checks that card service replies in JSON deserialize into the program's Message types the same
 * way the login window reads them, through ReadAsAsync with a JsonMediaTypeFormatter. Read wraps a
 * JSON string as UTF-8 application/json content, so each test can parse a literal reply.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Text;
using System.Threading.Tasks;
using CydeVo.module;
using Xunit;

namespace CydeVo.Tests
{
    // The replies read as the program reads them: ReadAsAsync with a JsonMediaTypeFormatter.
    public class CardServiceReplyTests
    {
        private static Task<T> Read<T>(string json)
        {
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            return content.ReadAsAsync<T>(new[] { new JsonMediaTypeFormatter() });
        }

        [Fact]
        public async Task CardReplyFillsTheCardThroughItsConstructor()
        {
            // The card is nested under result, so the generic Message<T> is what tells the
            // formatter to build a CardInfo from that object.
            var msg = await Read<Message<CardInfo>>(
                "{\"type\":\"success\",\"content\":\"\",\"result\":{\"id\":\"7\",\"cardNo\":\"16909060\"," +
                "\"cardholderName\":\"张三\",\"cardholderMobile\":\"13800000000\",\"balance\":12300}}");

            Assert.Equal("success", msg.type);
            Assert.Equal("7", msg.result.id);
            Assert.Equal("16909060", msg.result.cardNo);
            Assert.Equal("张三", msg.result.cardholderName);
            Assert.Equal("13800000000", msg.result.cardholderMobile);
            Assert.Equal(12300, msg.result.balance);
        }

        [Fact]
        public async Task RechargeChoicesAndAnUnknownCardParse()
        {
            var choices = await Read<Message<List<CardRechargeFree>>>(
                "{\"type\":\"success\",\"content\":\"\",\"result\":[{\"rechargeMoney\":10000,\"freeMoney\":500}]}");
            // Amounts come through unconverted, in hundredths, so 10000 stays 10000 here.
            Assert.Equal(10000, choices.result[0].rechargeMoney);
            Assert.Equal(500, choices.result[0].freeMoney);

            // An error reply carries a null result. It must still parse, leaving result null
            // instead of failing.
            var unknown = await Read<Message<CardInfo>>("{\"type\":\"error\",\"content\":\"未找到\",\"result\":null}");
            Assert.Equal("error", unknown.type);
            Assert.Null(unknown.result);
        }
    }
}
