/*
 * Holds a software tag plus the reseller code and uuid copied from Utilitaire.app when an instance
 * is created.
 */
using BelbeVo;
using Xamarin.Forms;
using static BelbeVo.Class.CompteRenduFDF;

namespace BelbeVo.Class
{
    public class ListeximmoduleTask
    {
        string soft = "STOCK";
        string zcodeRevendeur = Utilitaire.app.zCodeRevendeur;
        string uuid = Utilitaire.app.uuid;
        
    }
}
