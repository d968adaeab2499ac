/*
 * Holds one lookup entry, with an Int16 id, group id and ordinal, two names, two notes and two raw
 * JSON payloads. It also defines named Int16 constants, grouped by name prefix.
 */
using Newtonsoft.Json.Linq;
using System;

namespace IxreLio.Models
{
    public class Ontologies
    {
        /// <summary>
        /// These are const, so their values are compiled into any code that reads them, and
        /// changing one means rebuilding that code too. Their Int16 type matches Id and the
        /// Ontologiesid fields of the other models, so comparisons need no cast.
        /// </summary>
        public const Int16 TIPOLOGIA_TESSERAMENTI = 107;
        public const Int16 TIPOLOGIA_ISCRIZIONI = 108;
        public const Int16 TIPOLOGIA_WARNINGS = 114;
        public const Int16 TIPOLOGIA_MISUREPROGRAMMATE = 122;
        public const Int16 TIPOLOGIA_DEVICETESTREPORT = 137;


        public const Int16 OGGETTO_LEZIONISALA = 1606;
        public const Int16 OGGETTO_LEZIONIACQUA = 1610;
        public const Int16 OGGETTO_CORSILIBERI = 1608;
        public const Int16 OGGETTO_CORSIACQUA = 1604;
        public const Int16 OGGETTO_CORSIALTRI = 1607;


        public const Int16 PAGAMENTO_CONTANTI = 201;
        public const Int16 PAGAMENTO_SDD = 206;

        public const Int16 RIFERIMENTI_CELLULARE_PERSONALE = 903;
        public const Int16 RIFERIMENTI_MAIL_PERSONALE_1 = 905;
        public const Int16 RIFERIMENTI_MAIL_PERSONALE_2 = 906;
        public const Int16 RIFERIMENTI_MAIL_REPORT = 911;
        public const Int16 RIFERIMENTI_TELEFONO_EMERGENZA = 912;
        public const Int16 TIPIUTENTI_UTENTEFINALE = 301;
        public const Int16 SOGGETTI_PERSONAFISICA = 801;
        public const Int16 RATEIZZAZIONE_UNICASOLUZIONE = 2202;
        public const Int16 RATEIZZAZIONE_RATEALESDD = 2203;
        public const Int16 RATEIZZAZIONE_RATEALEDIRETTO = 2204;
        public const Int16 ASSOCIAZIONE_OPERATORE_FITNESS = 2801;
        public const Int16 ASSOCIAZIONE_OPERATORE_ACQUA = 2802;
        public const Int16 ASSOCIAZIONE_OPERATORE_COMMERCIALE = 2803;
        public const Int16 CERTIFICATE_AGONISTICO = 2302;
        public const Int16 CERTIFICATE_NON_AGONISTICO = 2301;



        /// <summary>
        /// Id, Groupsid and Ordinal are Int16, so each ranges from -32768 to 32767.
        /// </summary>
        public Int16 Id { get; set; }

        public Int16 Groupsid { get; set; }

        public Int16 Ordinal { get; set; }

        public string Name1 { get; set; }

        public string Name2 { get; set; }

        public string Notes1 { get; set; }

        public string Notes2 { get; set; }

        public JObject Aspectpayload { get; set; }

        public JObject Payload { get; set; }
    }
}
