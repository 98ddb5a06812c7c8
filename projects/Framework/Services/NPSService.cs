/*
 * Uploads locally stored survey items that are not yet marked as sent to a remote survey API,
 * making two requests per item. For each item, a person is first created from its email, and the
 * returned id links a second request that posts the score and comment. An item is flagged as sent
 * and saved through the data model only when both steps succeed, so failed items stay eligible on
 * a later call. One HttpClient, with its Basic authorization header, is shared by every instance.
 */
using System;
using Library.Utils;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.Data.Model;
using DataRepositoryShared;
using System.Linq;

namespace ALNEVIO.RSProduction.Framework.Services
{
    public class NPSService
    {
        private static readonly HttpClient client = new HttpClient();
        private IDataModel model;

        public NPSService(IDataModel model)
        {
            this.model = model;
            var byteArray = System.Text.Encoding.UTF8.GetBytes("YOUR_SURVEY_API_KEY");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
        }

        public async void SendNPSItemsToApi()
        {
            // Any exception ends the whole pass and leaves the remaining items unsent until the
            // next call.
            try
            {
                foreach (dynamic npsItem in model.GetItems(RSEntityTypes.RSNpsItem, true).Where(x => !((dynamic)x).SentToServer))
                {

                    //do POST request to create a person
                    var values = new Dictionary<string, string>();
                    values.Add("email", npsItem.Email);
                    values.Add("send", "false");
                    var content = new FormUrlEncodedContent(values);
                    var response = await client.PostAsync("https://api.delighted.com/v1/people.json", content);
                    //check if is OK
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // Only the id field is read from this response, through createNPSUser.
                        var responseObject = await response.Content.ReadAsAsync<createNPSUser>();

                        //do POST request to create a SurveyResponse
                        var surveyProperties = new Dictionary<string, string>();
                        surveyProperties.Add("person", responseObject.ID);
                        surveyProperties.Add("score", npsItem.Score.ToString());
                        surveyProperties.Add("comment", npsItem.Comment);

                        var content2 = new FormUrlEncodedContent(surveyProperties);
                        response = await client.PostAsync("https://api.delighted.com/v1/survey_responses.json", content2);
                        //check if is Created
                        if (response.StatusCode == System.Net.HttpStatusCode.Created)
                        {
                            npsItem.SentToServer = true;
                            model.Save(npsItem);
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }
    }

    /// <summary>
    /// Holds the response of the person-creation call, mapping the JSON "id" field to ID.
    /// </summary>
    public class createNPSUser
    {
        [JsonProperty(PropertyName = "id")]
        public string ID { get; set; }
    }
}
