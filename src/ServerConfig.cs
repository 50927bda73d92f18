/*
 * Static server connection settings: a fixed domain name, plus a changeable address, port and
 * connection type.
 */
using UnityEngine;

public static class ServerConfig
{
    public const string domainName = "address.server.example";
    public static ConnectType connectType;
    public static string ip = "203.0.113.10";
    public static int port = 9999;
}
