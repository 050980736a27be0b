/*
 * A subscriber identified only by phone.
 */
using System.ComponentModel.DataAnnotations;

namespace CustomerSubscriptionDashBoard.Entities
{
    public class Subscriber
    {
        /// <summary>
        /// The phone string is the key.
        /// </summary>
        [Key]
        public string phone { get; set; }
        public DateTime create_at { get; set; }

    }
}
