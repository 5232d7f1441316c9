/*
 * Posts a login request to the app's server and turns the reply into a PAS_LOGIN_ACK. The Email
 * and Password values go out as a JSON body through OkHttp. The response text is passed through
 * GZipManager.UnZip and then deserialized with Newtonsoft.Json.
 */
using CommonData;
using CommonData.Packet;
using Newtonsoft.Json;
using Org.Json;
using System;
using System.Threading.Tasks;

namespace IManager_Native.Droid.Utill
{
    public static class AndroidPacketUtill
    {
        public async static Task<PAS_LOGIN_ACK> Login(string id, string password)
        {
            Uri server = new Uri(IManager_Native.Manager.PacketManager.Server);
            string url = $"{server.Scheme}://{server.Host}:{server.Port}/ON_{CommonData.Utill.Enum.ReqPacketList.PAS_LOGIN_REQ}.aspx";
            Square.OkHttp3.OkHttpClient client = new Square.OkHttp3.OkHttpClient();
            Org.Json.JSONObject json = new Org.Json.JSONObject();
            try
            {
                json.Put("Email", id);
                json.Put("Password", password);
            }
            catch (Org.Json.JSONException jsonException)
            {

            }
            Square.OkHttp3.MediaType MEDIA_TYPE = Square.OkHttp3.MediaType.Parse("application/json");
            Square.OkHttp3.RequestBody body = Square.OkHttp3.RequestBody.Create(MEDIA_TYPE, json.ToString()); // new way
            Square.OkHttp3.Request request = new Square.OkHttp3.Request.Builder().Url(url).Post(body).Build();
            // The response body is read whatever the HTTP status, so an error page also goes
            // through UnZip and deserialization.
            var response = await client.NewCall(request).ExecuteAsync();
            var responsebody = await response.Body().StringAsync();

            string strJson = IManager_Native.Utill.GZipManager.UnZip(responsebody);
            return JsonConvert.DeserializeObject<PAS_LOGIN_ACK>(strJson);
        }
    }
}
