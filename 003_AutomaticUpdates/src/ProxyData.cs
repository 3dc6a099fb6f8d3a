/*
 * Proxy settings read from the proxy XML file, with the password already decoded from hex.
 */
namespace AutomaticUpdates {
  public struct ProxyData {
    public string IP { get; set; }
    public int Port { get; set; }
    public bool UseAuth { get; set; }
    public string Username { get; set; }
    public string Password { get; set; }
  }
}
