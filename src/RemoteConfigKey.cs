/// <summary>
/// Five remote settings keys numbered 0 to 4, with server_sale_25 first.
/// </summary>
public enum RemoteConfigKey
{
	server_sale_25,
	server_sale_50,
	ads_seq,
	starter_pack,
	x2_gem
}
