/*
 * Data types for account JSON: AccountResult holds arrays of offices and users, and each office
 * reuses CreatorData for its created, modified and deleted actors.
 */
using System;

namespace TaltaTia.Remote.Types
{
    [Serializable]
    public class AccountResult
    {
        /// <summary>
        /// Both are arrays, so one account reply can list several offices and users.
        /// </summary>
        public OfficeResult[] office;
        public UserResult[] user;
    }

    [Serializable]
    public class OfficeResult
    {
        /// <summary>
        /// ids here are long, while CreatorData's nested ids are Int32.
        /// </summary>
        public long id;
        public string address1;
        public string address2;
        public CreatorData createdBy;
        public string createdDate;
        public int deleted;
        public CreatorData deletedBy;
        public string fax;
        public long firmId;
        public int headOffice;
        public string imageId;
        public string language;
        public string lastModified;
        public CreatorData lastModifiedBy;
        public LocationData location;
        public string officeName;
        public string phone;
        public string postalZip;
        public string status;
        public string tollfree;
    }

    [Serializable]
    public class UserResult
    {
        public long id;
        public string firstName;
        public string lastName;
        public string extension;
        public string officePhone;
        public string mobilePhone;
        public string email;
        public string imageId;
        public string jobTitle;
    }
}
