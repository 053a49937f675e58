/*
 * Holds a username and password pair as two public string fields.
 */
using UnityEngine;

public class Login
{
    public string username; 

    public string password;
}
