/*
 * Parses a string into enum type T by name through System.Enum.Parse.
 */
namespace MelmeRa{
	public static class BridavoEnum {
	    public static T Parse<T>(string value){
			return (T)System.Enum.Parse(typeof(T), value);
		}
    }
}
