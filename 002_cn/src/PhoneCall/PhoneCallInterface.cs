/*
 * A static entry point that passes a phone number to the private open_phonecall hook.
 */
namespace PhoneCall
{
    public class PhoneCallInterface
    {
        public static void OpenPhoneCall(string number)
        {
            open_phonecall(number);
        }
      

        private static void open_phonecall(string number)
        {
        }
    }
}
