/*
 * Base of landing-page QR payloads, carrying the project ID from segment 1.
 */
namespace Field.Models
{
    public class LandingPageQRObject
    {
        public int ProjectID;
    }
}
