using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Intel.Alrovel.Server.Model;

/// <summary>
/// Intel.Alrovel.Server.DA.Paginator class,
/// Paginator is created to facilitate the Pagination functionality of UMS
/// </summary>
namespace Intel.Alrovel.Server.DA
{
    /**
    * Class used to Paginate the Data
    * @param per type List of T, where T is a type of class
    */
    public class Paginator<T>
    {
        /**
     * Function to build empty pin entries for the devices that have no pin
     * @param data the existing device pins
     * @param Devices the devices details
     * @param hasPin this value will be either true or false
     * @return List of empty pins for the devices without a pin
     */
        private List<T> FilterIfHasPin(List<DevicePin> data, List<Device> devices, bool hasPin)
        {
            var devicesNoPins = devices.Where(d => data.All(p => p.DeviceId != d.DeviceId));
            List<DevicePin> allDevices = new List<DevicePin>();
            foreach (var device in devicesNoPins)
            {
                allDevices.Add(new DevicePin
                {
                    DeviceId = device.DeviceId,
                    Fqdn = device.Fqdn,
                    IsReserved = false,
                    LongToken = null,
                    OrgId = device.OrgId,
                    Pin = null,
                    PinExpirationTime = 0
                });
            }
            // This cast yields a list only when T is DevicePin. For any other T the result is
            // null.
            return allDevices as List<T>;
        }
        /**
    * Function to Sort the UMS Reservations. It Sorts all the given UMS Reservations based on the given Column Name
    * @param  List type of T
    * @param  string orderBy = Column Name to sort
    * @return List type of T,Sorted list of UMS reservations.
    */
        private List<T> Sort(List<T> data, string orderBy)
        {
            // List.Sort is unstable and sorts the caller's list in place.
            data.Sort((x, y) =>
            {
                // The property is looked up on every comparison, with its name matched
                // case-insensitively. An item lacking it sorts before items that have it.
                PropertyInfo xProperty = x.GetType().GetProperties().FirstOrDefault(p => string.Equals(p.Name, orderBy, StringComparison.InvariantCultureIgnoreCase));
                PropertyInfo yProperty = y.GetType().GetProperties().FirstOrDefault(p => string.Equals(p.Name, orderBy, StringComparison.InvariantCultureIgnoreCase));
                if (xProperty == null && yProperty == null)
                {
                    return 0;
                }
                if (xProperty == null)
                {
                    return -1;
                }
                if (yProperty == null)
                {
                    return 1;
                }
                // String values compare case-insensitively; other values use their default ordering.
                object xObj = xProperty.GetValue(x);
                object yObj = yProperty.GetValue(y);
                if (xObj is string || yObj is string)
                {
                    return string.Compare(xObj as string, yObj as string, StringComparison.OrdinalIgnoreCase);
                }
                return System.Collections.Comparer.Default.Compare(xObj, yObj);
            });
            return data;
        }

        /**
    * Function to Reverse the List.
    * @param  List type of T
    * @return List type of T,Reversed list of the given input
    */
        private List<T> Reverse(List<T> data)
        {
            data.Reverse();
            return data;
        }

        /**
    * Function to Filter the UMS Reservations.It Filters the UMS Resevation List for the Given Filter Query. 
    * @param  List type of T
    * @param  filterBy = Query to filter
    * @param  includeColumns - List of columns to lookout for the filter query.
    * @return List type of T,Filtered list of UMS reservations.
    */
        private List<T> Filter(List<T> data, string filterBy, string includeColumns)
        {
            for (int i = 0; i < data.Count; i++)
            {
                bool flag = false;

                //To get the list of properties in the give dynamic object 
                PropertyInfo[] dataProperties = data[i].GetType().GetProperties();
                //Traversing each property to lookout for the filter query in the value set of that property in the data object
                foreach (PropertyInfo p in dataProperties)
                {
                    // includeColumns is searched as one string, so a property matches when its
                    // name appears anywhere in it. For example, "Id" matches inside "DeviceId".
                    if (includeColumns == null || includeColumns.Contains(p.Name))
                    {
                        // Only string properties are searched. Other property types never match.
                        string filterData = p.GetValue(data[i]) as string;
                        if (filterData != null && filterData.ToLower().Contains(filterBy.ToLower()))
                        {
                            flag = true;
                            break;
                        }
                    }
                }

                //Remove the value in the data list which doesn't contains the query in the value set.
                if (!flag)
                {
                    // Stepping i back re-checks the element that shifted into the removed slot.
                    data.RemoveAt(i--);
                }
            }

            return data;
        }

        //To Paginate the give UMS Reservations
        //page - The current page number, pageSize - No., of reservations per page.
        private static List<T> Page(List<T> data, int? pageNullable, int? pageSizeNullable)
        {
            int page = pageNullable ?? 1;
            int pageSize = pageSizeNullable ?? 20;

            // A page past the last one returns an empty list. With 45 records and
            // pageSize 20 the last page is (44 / 20) + 1 = 3, so page 4 returns none. An empty
            // list gives (-1 / 20) + 1 = 1. A pageSize of 0 throws DivideByZeroException.
            if (page > ((data.Count - 1) / pageSize) + 1)
                return new List<T>();

            int skip = (page - 1) * pageSize;
            return data.Skip(skip).ToList().Take(pageSize).ToList();
        }

        /**
    * Function to Paginate the UMS Reservations.It Paginates the LIst for the Given Search Query, SortBy, IsReserved,IncludeColumn
    * and set the Pin to the UMS reservation based on the parameter HasPin.
    * @param  string orgId               : User Organization Id
    * @param  IEnumerable<T> data        : List of Ums Reservations to paginate
    * @param  bool? hasPin               : Flag denotes whether the reservation has pin or not(filter based on this value)
    * @param  bool? isReserved           : Flag denotes whether the reservation has expired or not(filter based on this value)
    * @param  string orderByColumn       : Filed name based on which sort will happen is decided with the help of this value
    * @param  bool? ascend               : Flag denotes the sorting order. 
    * @param  string query               : Query string Used to filter entries from the list.
    * @param  int? currentPage (default = 1) : Current Page
    * @param  int? pageSize (default=20) : No., of Entries to be present in the page.
    * @return List type of T,Paginated list of UMS reservations.
    */
        public Tuple<int, List<T>> Paginate(string orgId, List<T> data, bool? hasPin = null, bool? isReserved = null,
            string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null, string includeColumns = null)
        {

            // totalRecords counts matches after filtering but before paging, so callers get the
            // full match count.
            int totalRecords = data.Count;

            if (hasPin != null)
            {
                // RemoveAll changes the caller's list. Items with no property named exactly "Pin"
                // are always kept.
                data.RemoveAll(d => d.GetType().GetProperties()
                    .Any(p => p.Name == "Pin" && (hasPin == false ? p.GetValue(d) != null : p.GetValue(d) == null)));

                totalRecords = data.Count;
            }

            if (isReserved != null)
            {
                // Convert.ToBoolean(null) is false, so a null IsReserved counts as not reserved.
                data.RemoveAll(d => d.GetType().GetProperties()
                    .Any(p => p.Name == "IsReserved" && (isReserved == false ? Convert.ToBoolean(p.GetValue(d)) : !Convert.ToBoolean(p.GetValue(d)))));

                totalRecords = data.Count;
            }

            //Filter the Search query
            if (query != null)
            {
                //Filter query here
                data = Filter(data, query, includeColumns);
                totalRecords = data.Count;
            }


            //Sort according to given order
            if (orderByColumn != null)
            {
                //Sort the list here
                data = Sort(data, orderByColumn);
            }

            //Descending order sorting
            if (ascend != null && ascend == false)
            {
                //Reverse the Sorted list here
                data = Reverse(data);
            }

            //Paginate the list
            if (currentPage != null || pageSize != null)
            {
                // Setting either value pages the list, and the missing one defaults to page 1 or
                // size 20.
                data = Page(data, currentPage, pageSize);
            }

            Tuple<int, List<T>> tuple = Tuple.Create(totalRecords, data);
            return tuple;
        }


    }
}
