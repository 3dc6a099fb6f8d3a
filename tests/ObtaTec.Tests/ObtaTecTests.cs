using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ObtaTec.Tests
{
    public class ObtaTecTests
    {
        [Fact]
        public void Request_IsAnsweredWithTheEngineRefusingTheLicenceKey()
        {
            string outStr = "";
            int ret = new ObtaTec().ExecuteRequest(
                "{\"I_Family\":\"TS\",\"I_AirflowZL1\":\"3000\",\"I_PTSize\":\"600\",\"I_Key\":\"ABCD-1234\"}",
                ref outStr, Path.GetTempPath());

            JObject answer = JObject.Parse(outStr);
            Assert.Equal(1, ret);
            Assert.Equal("initialize error  licence key refused", (string)answer["critical_error"]);
            Assert.Equal("9999", (string)answer["critical_code"]);
            Assert.Null(answer["output"]);
        }

        [Fact]
        public void BadJson_NullReturnsOneAndMalformedThrows()
        {
            string outStr = "untouched";
            Assert.Equal(1, new ObtaTec().ExecuteRequest("null", ref outStr, Path.GetTempPath()));
            Assert.Equal("untouched", outStr);
            Assert.ThrowsAny<JsonException>(() => new ObtaTec().ExecuteRequest("{\"I_Key\":", ref outStr, Path.GetTempPath()));
        }
    }
}
