/*
 * Carries the values of an account sign-up form, including location ids and names. Marking it
 * Serializable lets Unity's serializers store its public fields; jobTitle alone starts as an empty
 * string.
 */
using System;
using UnityEngine;

[Serializable]
public class SignUp
{
    public string email;

    public string password;

    public string confirmPassword;

    public string firstName;

    public string lastName;

    public string companyName;

    public long firmTypeId;

    public string countryId;

    public string countryName;

    public string provinceId;

    public string provinceName;

    public string cityId;

    public string cityName;

    public string postalZip;

    public string address;

    public string jobTitle = "";
}
