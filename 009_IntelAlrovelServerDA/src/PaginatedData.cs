/*
 * Holds one page of query results plus the total record count, starting empty with zero total.
 */
using System.Collections.Generic;

namespace Intel.Alrovel.Server.DA {
    public class PaginatedData<T> {
        public int TotalRecords { get; set; }
        public List<T> Records { get; set; }

        public PaginatedData() {
            this.TotalRecords = 0;
            this.Records = new List<T>();
        }
    }
}
