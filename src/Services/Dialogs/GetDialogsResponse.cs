/*
 * Server response whose result is the dialogs JSON text that InitDialogEngine deserializes.
 */
using Services.Network.Responses;

namespace Services.Dialogs
{
    public class GetDialogsResponse : AServerResponse<string>
    {
        
    }
}
