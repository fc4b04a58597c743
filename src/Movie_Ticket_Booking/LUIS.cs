/*
 * Plain classes that match the JSON a LUIS prediction endpoint returns. Their lowercase property
 * names mirror the JSON field names, so Newtonsoft can deserialize the response directly.
 */
namespace Movie_Ticket_Booking
{
    public class LUIS
    {
        public string query { get; set; }
        public string alteredQuery { get; set; }
        public Topscoringintent topScoringIntent { get; set; }
        public Intent[] intents { get; set; }
        public object[] entities { get; set; }
    }

    public class Topscoringintent
    {
        public string intent { get; set; }
        public float score { get; set; }
    }

    public class Intent
    {
        public string intent { get; set; }
        public float score { get; set; }
    }

}
