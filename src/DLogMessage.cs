/*
 * Describes the JSON shape of one log entry and converts values into it. A DLogMessage carries the
 * level, machine, Windows user and message text, plus optional user, order and order-item details,
 * and ToJsonStr turns it into a single JSON string. ToDLogExceptionList flattens an exception and
 * its inner chain into the entry's Exception list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System;

namespace ErrorLogging
{

    public class DLogException
    {
        [JsonProperty("Message")]
        public string Message { get; set; }
        [JsonProperty("StackTrace")]
        public string StackTrace { get; set; }

    }

    public class DLogUser
    {
        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("UserProfile")]
        public string UserProfile { get; set; }
    }

    public class DLogOrder
    {
        [JsonProperty("OrderId")]
        public long? id { get; set; }

        [JsonProperty("reference ")]
        public string Reference { get; set; }

        [JsonProperty("Date")]
        public string Date { get; set; }

    }

    public class DLogOrderItem
    {
        [JsonProperty("OrderItemId")]
        public long? id { get; set; }

        [JsonProperty("reference ")]
        public string Reference { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("EanCode")]
        public string EanCode { get; set; }

        [JsonProperty("Quantity")]
        public decimal Quantity { get; set; }

    }

    public class DLogMessage
    { 
        [JsonProperty("TimeStamp")]
        public string TimeStamp { get; set; }

        [JsonProperty("EventLevel")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public DLogEventLevel EventLevel { get; set; }

        [JsonProperty("ComputerName")]
        public string ComputerName { get; set; }

        [JsonProperty("WindowsUser")]
        public string WindowsUser { get; set; }

        [JsonProperty("Message")]
        public string Message { get; set; }

        /// <summary>
        /// Filled by ToDLogExceptionList, with the outermost exception first.
        /// </summary>
        [JsonProperty("Exception")]
        public List<DLogException> Exception { get; set; }

        [JsonProperty("User")]
        public DLogUser User { get; set; }

        [JsonProperty("Order")]
        public DLogOrder Order { get; set; }

        [JsonProperty("OrderItem")]
        public DLogOrderItem OrderItem { get; set; }

    }

    public static class DLogMessageExtension
    {
        public static string ToJsonStr(this DLogMessage msg)
        {
            // Uses default serializer settings, so unset reference properties appear as null
            // rather than being left out.
            return JsonConvert.SerializeObject(msg);
        }

        /// <summary>
        /// Recurses through InnerException, so an error wrapping one that wraps a third yields
        /// three entries, ordered outer to innermost. The walk stops at the first inner exception
        /// with an empty message, which drops that exception and everything beneath it. A null
        /// argument throws NullReferenceException at ex.Message.
        /// </summary>
        public static List<DLogException> ToDLogExceptionList(this Exception ex)
        {
            var list = new List<DLogException>();
            list.Add(new DLogException()
            {
                Message = ex.Message,
                StackTrace = ex.StackTrace,
            });
            if (ex.InnerException != null && !string.IsNullOrEmpty(ex.InnerException.Message))
            {
                list.AddRange(ToDLogExceptionList(ex.InnerException));
            }

            return list;
        }
    }

}
