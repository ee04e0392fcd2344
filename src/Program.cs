/*
 * Downloads recent spot-price rows from an HTTP endpoint and saves the DK1 hourly prices as "date
 * hour;price" lines in output.csv. Main empties the file first, then GetAPI fetches the whole
 * response synchronously, and each regex match is appended in response order.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace ElspotPrices
{
    class Program
    {
        static void Main(string[] args)
        {
            // With the 6 multiplier in GetAPI this requests 216 rows, because the query spans all
            // price areas and only DK1 rows are kept.
            int numPfLines = 36;

            // Truncates the file so the appends below don't pile onto an earlier run's rows.
            File.WriteAllText("output.csv", string.Empty);
            string data = GetAPI((numPfLines));
            // Groups: 1 = date, 2 = hour, 3 = price. Only DK1 rows match, and the regex depends on
            // the exact JSON spacing and field order.
            var allMatchResults = Regex.Matches(data, "\"HourDK\": \"(\\d{4}-\\d\\d-\\d\\d).(\\d\\d):\\d\\d:\\d\\d\", \"PriceArea\": \"DK1\", \"SpotPriceDKK\": (-?\\d+\\.?\\d*)");

            Console.WriteLine("API - Getting SpotPrice...");
            foreach (Match m in allMatchResults)
            {
                // The file is reopened in append mode for every match.
                using (StreamWriter outputFile = new StreamWriter("output.csv", true))
                {
                    outputFile.WriteLine(m.Groups[1]?.ToString() + " " + m.Groups[2]?.ToString() + ";" + m.Groups[3]?.ToString());
                }
}
            Console.WriteLine("API - Done getting SpotPrice...");
        }
        public static string GetAPI(int numPfLines)
        {
            HttpClient httpClient = new HttpClient(new HttpClientHandler())
            {
                //Network timeout
                Timeout = TimeSpan.FromMinutes(2),
                BaseAddress = new Uri((Environment.GetEnvironmentVariable("ELSPOT_API") ?? "https://www.energidataservice.dk") + "/proxy/api/datastore_search_sql?sql=SELECT \"HourDK\", \"PriceArea\", \"SpotPriceDKK\" FROM \"elspotprices\" ORDER BY \"HourDK\" DESC LIMIT "+ numPfLines * 6),
                DefaultRequestHeaders =
            {
                { "ContentType", "application/json" }
            }
            };

            // Blocks on .Result.
            HttpResponseMessage response = httpClient.GetAsync(httpClient.BaseAddress).Result;
            // A non-success status throws here, so Main writes nothing and output.csv stays empty.
            response.EnsureSuccessStatusCode();
            Stream stream = response.Content.ReadAsStreamAsync().Result;
            using StreamReader streamReader = new StreamReader(stream);
            return streamReader.ReadToEnd();
        }
    }
}
