/*
 * Parses a pipe-delimited string of key=value segments into VANum and TransId, which stay null
 * until ToViewModel runs.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Module.Ordering.Extensions
{
    public class OrderDetail
    {
        public OrderDetail()
        {

        }

        public string VANum { get; set; }
        public string TransId { get; set; }

        /// <summary>
        /// Returns the text after the last '=' of the first segment containing name+'=', so
        /// 'VANum=123' gives '123'; no match gives an empty string.
        /// </summary>
        private string FindKeyAndReturnValue(List<string> datas, string name)
        {
            var returnResult = datas.Where(x => x.Contains(name + "=")).ToList();
            if (returnResult.Count > 0)
            {
                return returnResult.First().Split('=').Last();
            }
            return "";
        }

        public void ToViewModel(string detail)
        {
            var temp = detail.Split('|').ToList();
            VANum = FindKeyAndReturnValue(temp, "VANum");
            TransId = FindKeyAndReturnValue(temp, "TransId");
        }
    }
}
