/*
 * Plain data classes that describe a project: its name, area, bid date, address and collaborators,
 * plus building class, building type, country, province and city, each held as a numeric id paired
 * with a string value.
 */
using UnityEngine;

public class ProjectInfo
{
    public string bidDate;
    public string name;
    public string area;
    public CollaboratorInfo[] collaborators;
    public long buildingClassId;
    public string buildingClassValue;
    public long buildingTypeId;
    public string buildingTypeValue;
    public string address;
    public long countryId;
    public string countryValue;
    public long provinceId;
    public string provinceValue;
    public long cityId;
    public string cityValue;
}

public class CollaboratorInfo
{
    public string email;
    public string specPermission;
    /// <summary>
    /// Stores the permission argument in specPermission; neither argument is checked.
    /// </summary>
    public CollaboratorInfo(string email, string permission)
    {
        this.email = email;
        this.specPermission = permission;
    }

}
