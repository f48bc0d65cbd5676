/*
 * Wraps each backend call in a new HttpClient carrying a tokenkey header and turns HTTP errors and
 * caught exceptions into a WSResult instead of passing them up. A 2xx body is deserialized as a
 * WSResult; any other status gives Status false with the numeric code; a caught exception is
 * reported through Logger.Log and yields a default WSResult whose HttpStatusCode is 0. Every URL
 * is Session.Base_Url, a slash and the method name, so Base_Url must be set before any call. The
 * five methods differ in HTTP verb, where the payload travels and timeout.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using JaldaVex.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JaldaVex.Services
{
    /// <summary>
    /// Shape of every response body read from the server, also built locally for failures. A
    /// default instance (Status false, HttpStatusCode 0, Object null) marks a request that threw,
    /// as opposed to one the server answered with an error status.
    /// </summary>
    public class WSResult
    {
        public bool Status { get; set; }
        /// <summary>
        /// After Json.NET deserialization this holds a token such as JObject or JArray, or a
        /// primitive, not a typed model; callers must convert it.
        /// </summary>
        public Object Object { get; set; }
        public int HttpStatusCode { get; set; }
        public String MessageFromServer { get; set; }
        public String MessageForUser { get; set; }

    }

    public class ServiceClient
    {
        /// <summary>
        /// POSTs obj as a JSON body; with obj null the body is the JSON literal null.
        /// </summary>
        public static async Task<WSResult> SendData(string token, string method, Object obj = null)
        {
            string json = JsonConvert.SerializeObject(obj);

            string url = Session.Base_Url + '/' + method;
            HttpClient httpClient = null;
            try
            {
                using (httpClient = new HttpClient())
                {
                    // A request running past 90 seconds throws and ends in the catch block like
                    // any other failure.
                    httpClient.Timeout = TimeSpan.FromSeconds(90);
                    httpClient.DefaultRequestHeaders.Add("tokenkey", token);
                    StringContent objectContent = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
                    var response = await httpClient.PostAsync(url, objectContent);

                    // Any 2xx status counts as success; the Status inside the server's body may
                    // still be false, and a body that is not valid JSON throws into the catch
                    // block.
                    if (response.IsSuccessStatusCode)
                    {
                        WSResult result = JsonConvert.DeserializeObject<WSResult>(await response.Content.ReadAsStringAsync());
                        return result;
                    }
                    else
                    {
                        // For a non-2xx reply the body is ignored and only the numeric status,
                        // such as 401 or 500, is kept.
                        WSResult error = new WSResult();
                        error.Status = false;
                        error.Object = null;
                        error.HttpStatusCode = (int)response.StatusCode;

                        return error;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and returned as an empty WSResult; nothing is rethrown to
                // the caller. A failed log record is not logged again, or it would resend itself.
                if (method != "Log" && method != "LogApp")
                    Logger.INSTANCE.Log("Trasmissione dati fallita", ex, "JaldaVex.Services.ServiceClient", "SendData");
                WSResult result = new WSResult();
                return result;
            }
            finally
            {
                if (httpClient != null)
                    httpClient.Dispose();
            }
        }

        /// <summary>
        /// GETs the method with no body, sending token as tokenkey and authToken as checktoken.
        /// Unlike SendData, its catch always reports to Logger.Log.
        /// </summary>
        public static async Task<WSResult> RefreshToken(string token, string method,string authToken)
        {
            
            string url = Session.Base_Url + '/' + method;
            HttpClient httpClient = null;
            try
            {
                using (httpClient = new HttpClient())
                {
                    httpClient.Timeout = TimeSpan.FromSeconds(90);
                    httpClient.DefaultRequestHeaders.Add("tokenkey", token);
                    httpClient.DefaultRequestHeaders.Add("checktoken", authToken);
                    var response = await httpClient.GetAsync(url);

                    if (response.IsSuccessStatusCode)
                    {
                        WSResult result = JsonConvert.DeserializeObject<WSResult>(await response.Content.ReadAsStringAsync());
                        return result;
                    }
                    else
                    {
                        WSResult error = new WSResult();
                        error.Status = false;
                        error.Object = null;
                        error.HttpStatusCode = (int)response.StatusCode;

                        return error;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.Log("Aggiornamento token fallito", ex, "JaldaVex.Services.ServiceClient", "RefreshToken");
                WSResult result = new WSResult();
                return result;
            }
            finally
            {
                if (httpClient != null)
                    httpClient.Dispose();
            }
        }

        /// <summary>
        /// Despite the name, the request is an HTTP PUT carrying obj as a JSON body to
        /// Base_Url/method.
        /// </summary>
        public static async Task<WSResult> DeleteData(string token, string method, Object obj)
        {
            string json = JsonConvert.SerializeObject(obj);

            string url = Session.Base_Url + '/' + method;
            HttpClient httpClient = null;

            try
            {
                using (httpClient = new HttpClient())
                {
                    httpClient.Timeout = TimeSpan.FromSeconds(90);
                    httpClient.DefaultRequestHeaders.Add("tokenkey", token);
                    StringContent objectContent = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
                    var response = await httpClient.PutAsync(url, objectContent);

                    if (response.IsSuccessStatusCode)
                    {
                        WSResult result = JsonConvert.DeserializeObject<WSResult>(await response.Content.ReadAsStringAsync());
                        return result;
                    }
                    else
                    {
                        WSResult error = new WSResult();
                        error.Status = false;
                        error.Object = null;
                        error.HttpStatusCode = (int)response.StatusCode;

                        return error;

                    }
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.Log("Trasmissione dati fallita", ex, "JaldaVex.Services.ServiceClient", "DeleteData");
                WSResult result = new WSResult();
                return result;
            }
            finally
            {
                if (httpClient != null)
                    httpClient.Dispose();
            }
        }



        /// <summary>
        /// Sends obj in the query string under the parameter named param rather than in a body;
        /// with obj null the query value is the escaped literal null.
        /// </summary>
        public static async Task<WSResult> GetData(string token, string method, object obj = null, string param = "sParamsIn")
        {
           
            string json = JsonConvert.SerializeObject(obj);
            // The object travels escaped in the query string: method "Users", default param and
            // {"Id":5} give Base_Url/Users?sParamsIn=%7B%22Id%22%3A5%7D.
            string url = Session.Base_Url + '/' + method + '?' + param + "=" + Uri.EscapeDataString(json);
            
            HttpClient httpClient = null;
            
            try
            {
                using (httpClient = new HttpClient())
                {
                    httpClient.Timeout = TimeSpan.FromSeconds(90);
                    httpClient.DefaultRequestHeaders.Add("tokenkey", token);
                    StringContent objectContent = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
                    var response = await httpClient.GetAsync(url);

                    if (response.IsSuccessStatusCode)
                    {
                        WSResult result = JsonConvert.DeserializeObject<WSResult>(await response.Content.ReadAsStringAsync());
                        return result;
                    }
                    else
                    {
                        WSResult error = new WSResult();
                        error.Status = false;
                        error.Object = null;
                        error.HttpStatusCode = (int)response.StatusCode;

                        return error;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.Log("Ricezione dati fallita", ex, "JaldaVex.Services.ServiceClient", "GetData");
                WSResult result = new WSResult();
                return result;
            }
            finally
            {
                if (httpClient != null)
                    httpClient.Dispose();
            }
        }

        /// <summary>
        /// Uploads image as multipart form data in a single part named file, with the extra values
        /// in parameters sent as request headers rather than form fields.
        /// </summary>
        public static async Task<WSResult> SendImage(string token, byte[] image, string method, System.Collections.Generic.Dictionary<string, string> parameters)
        {
            
            string url = Session.Base_Url + '/' + method;

            HttpClient httpClient = null;
            try
            {
                Uri webService = new Uri(url);
                var requestMessage = new HttpRequestMessage(HttpMethod.Post, webService);
                // Turning off Expect: 100-continue sends the body at once instead of first waiting
                // for the server's go-ahead.
                requestMessage.Headers.ExpectContinue = false;

                var multiPartContent = new MultipartFormDataContent();

                var byteArrayContent = new ByteArrayContent(image);
                byteArrayContent.Headers.Add("Content-Type", "application/octet-stream");
                // A new GUID per call gives each upload its own file name, of the form image
                // followed by the GUID and .jpg.
                var uniqueId = Guid.NewGuid();
               
                multiPartContent.Add(byteArrayContent, "file", "image"+uniqueId+".jpg");
                requestMessage.Content = multiPartContent;

                using (httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.TransferEncodingChunked = true;
                    // 120 seconds here, against 90 for the JSON calls.
                    httpClient.Timeout = TimeSpan.FromSeconds(120);
                    httpClient.DefaultRequestHeaders.Add("tokenkey", token);
                    // Each entry becomes a header; a null dictionary, or a name HttpClient refuses
                    // as a header, throws and ends in the catch path.
                    foreach (var param in parameters)
                    {
                        httpClient.DefaultRequestHeaders.Add(param.Key, param.Value);
                    }
                    // ConfigureAwait(false) lets the rest of this method resume off the caller's
                    // synchronization context.
                    var response = await httpClient.SendAsync(requestMessage).ConfigureAwait(false);

                    if (response.IsSuccessStatusCode)
                    {
                        WSResult result = JsonConvert.DeserializeObject<WSResult>(await response.Content.ReadAsStringAsync());
                        return result;
                    }
                    else
                    {
                        WSResult error = new WSResult();
                        error.Status = false;
                        error.Object = null;
                        error.HttpStatusCode = (int)response.StatusCode;

                        return error;

                    }
                }
            }
            catch (Exception ex)
            {
                // A null image also lands here, since ByteArrayContent throws before any request
                // is built.
                Logger.INSTANCE.Log("Trasmissione immagine fallita", ex, "JaldaVex.Services.ServiceClient", "SendImage");
                WSResult result = new WSResult();
                return result;
            }
            finally
            {
                if (httpClient != null)
                    httpClient.Dispose();
            }
        }

    }
}
