/* Zastupca (stand-in) za eKasaGalteDorComm.dll, kniznicu fiskalnej tlaciarne eKasa GalteDor.
 * Tlaciaren ani jej DLL na tychto strojoch nie su. Tento jednoduchy simulator sa na Linuxe
 * zostavi ako eKasaGalteDorComm.dll (ELF, gcc -shared -fPIC, ciel v projekte testov) a drzi stav
 * tlaciarne v pamati. Exportuje volania z src/OBTATRA/GalteDor.cs, ktore program pouziva.
 * - Handle = cislo zaznamu v tabulke tlaciarni; ten isty port/adresa dostane ten isty zaznam,
 *   takze stav tlaciarne (pocitadla, sumy) zostane aj po odpojeni.
 * - Sumy su text s "." (centy interne), mnozstvo na 3 desatinne miesta.
 * - SendCommand: gDT, gP/getProperty, setProperty (6, 22, 34, 35, 71), setDate, displayTextAt,
 *   get/setHeaderLine(s), get/setTrailerLine(s), printRecCash, pRT, getTransactionStatus,
 *   getNextLogRecord, printUnsentDataMsgReport, oP, getData, getVat, getPayment,
 *   printXReport, printZReport, printCopy, openDrawer, resetPrinter.
 * - getData: 01 datum, 02 denny obrat, 03 pocitadlo dokladov, 04 vklady, 05 vybery,
 *   06 hotovost, 07 karta, 08 ine platidla, 09 vratenia; posledny doklad: 10 REGSTATUS,
 *   11 UID, 12 OKP, 13 PKP, 14 datum, 15 suma, 16 ID transakcie.
 * - Vlastnost 73 = typ zaokruhlenia (3 = na 0.05). Hladina DPH s priznakom N = nepodlieha DPH
 *   (uhrady faktur). UID, OKP a PKP su vlastny hash obsahu dokladu a pocitadla. */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define NK 8   /* tlaciarne */
#define NL 64  /* zaznamy logu a transakcii */

enum { E_HAN = 1, E_OPEN, E_BUSY, E_PAR, E_CMD, E_TYP, E_PAY, E_VAT, E_SUB, E_NIC };
static const char *aChyby[] = { "OK", "Tlačiareň nie je pripojená.", "Doklad nie je otvorený.",
  "Doklad je už otvorený.", "Neplatný parameter.", "Neznámy príkaz.",
  "Operácia nie je povolená pre tento typ dokladu.", "Doklad nie je uhradený.",
  "Neplatná hladina DPH.", "Suma nesúhlasí so súčtom položiek.", "Tlačiareň nemá žiadny doklad." };
static const char *aDph[8][2] = { {"A", "20.00"}, {"B", "10.00"}, {"C", "0.00"}, {"", ""},
  {"", ""}, {"", ""}, {"", ""}, {"N", "0.00"} };
static const char *aPlat[6] = { "", "Hotovosť", "Šek", "Platobná karta", "NIL", "NIL" };

typedef struct {
  char port[64]; int conn;
  char prop[100][24], head[9][64], trail[9][64];
  long posun;                      /* posun datumu tlaciarne voci hodinam (s) */
  int typ;                         /* otvoreny doklad 1-6, 0 = ziadny */
  long long suma, plat[6];         /* centy; plat[n] = platidlo n */
  unsigned hash; char tid[48];
  int pocit, stat;                 /* pocitadlo dokladov, REGSTATUS posledneho */
  char uid[40], okp[48], pkp[72], dat[16], ltid[48]; long long lsuma;
  long long obrat, vklad, vyber, vrat, tot[6];
  char ttid[NL][48]; int tst[NL], nt;
  char log[NL][96], logdt[NL][16]; int nlog;
  int pct;                         /* postup tlace neodoslanych dat */
  char odp[1024];                  /* odpoved na posledny prikaz */
} Kasa;
static Kasa aK[NK];

static Kasa *kasa(int h) { return h >= 1 && h <= NK && aK[h - 1].conn ? &aK[h - 1] : NULL; }

static void mix(Kasa *k, const char *s) { do k->hash = (k->hash ^ (unsigned char)*s) * 16777619u; while (*s++); }

static void hexs(unsigned x, int n, char *o)
{
  while (n--) { x = x * 1103515245u + 12345u; *o++ = "0123456789abcdef"[(x >> 16) & 15]; }
  *o = 0;
}

static char *fmt(long long c, char *t)
{
  sprintf(t, "%s%lld.%02lld", c < 0 ? "-" : "", llabs(c) / 100, llabs(c) % 100);
  return t;
}

/* text s desatinnou bodkou -> cele cislo s dec desatinnymi miestami; 0 = OK */
static int amt(const char *s, int dec, long long *v)
{
  int neg = *s == '-', d = -1, cif = 0;
  long long x = 0;
  for (s += neg; *s; s++)
  {
    if ((*s == '.' || *s == ',') && d < 0) d = 0;
    else if (*s >= '0' && *s <= '9') { if (d < dec) { x = x * 10 + *s - '0'; if (d >= 0) d++; } cif = 1; }
    else return 1;
  }
  for (d = d < 0 ? 0 : d; d < dec; d++) x *= 10;
  *v = neg ? -x : x;
  return !cif;
}

static char *datum(Kasa *k, char *t)
{
  time_t x = time(NULL) + k->posun;
  strftime(t, 16, "%d%m%Y%H%M%S", localtime(&x));
  return t;
}

static int odp(Kasa *k, const char *f, ...)
{
  va_list v;
  va_start(v, f); vsnprintf(k->odp, sizeof k->odp, f, v); va_end(v);
  return 0;
}

static void zapis(Kasa *k, const char *s)
{
  int i = k->nlog++ % NL;
  snprintf(k->log[i], sizeof k->log[i], "%s", s);
  datum(k, k->logdt[i]);
}

static int tstav(Kasa *k, const char *tid, int st)
{
  int i;
  for (i = 0; i < NL && i < k->nt; i++) if (!strcmp(k->ttid[i], tid)) break;
  if (i == NL || i == k->nt)
  {
    if (!st) return 1;             /* UNKNOWN */
    i = k->nt++ % NL;
    snprintf(k->ttid[i], 48, "%s", tid);
  }
  if (st) k->tst[i] = st;
  return k->tst[i];
}

static int pripoj(const char *port)
{
  char s[] = "2=2;6=1;7=SK;8=2020123456;9=88820201234567;10=1.00;22=3;34=1;35=1;36=1;71=1;"
             "72=0;73=3;74=0;75=0;76=0;77=0;78=0;79=0;81=0", *p;
  int i;
  if (!port || !*port) return -1;
  for (i = 0; i < NK; i++) if (!strcmp(aK[i].port, port)) break;
  if (i == NK)
  {
    for (i = 0; i < NK && aK[i].port[0]; i++);
    if (i == NK) return -1;
    memset(&aK[i], 0, sizeof aK[i]);
    snprintf(aK[i].port, sizeof aK[i].port, "%s", port);
    for (p = strtok(s, ";"); p; p = strtok(NULL, ";")) strcpy(aK[i].prop[atoi(p)], strchr(p, '=') + 1);
    aK[i].hash = 2166136261u; mix(&aK[i], port);
    sprintf(aK[i].prop[11], "GD%08u", aK[i].hash % 100000000u);
    aK[i].pct = 100;
  }
  aK[i].conn = 1;
  zapis(&aK[i], "Pripojenie");
  return i + 1;
}

int ConnectUSB(const char *port) { return pripoj(port); }
int ConnectTCP(const char *host) { return pripoj(host); }
int ConnectRS232(const char *port, int speed, int link) { return speed > 0 ? pripoj(port) : -1; }

int Disconnect(int h)
{
  Kasa *k = kasa(h);
  if (k) k->conn = 0;
  return k || !h ? 0 : E_HAN;
}

int Abort(int h)
{
  Kasa *k = kasa(h);
  if (!k) return h ? E_HAN : 0;
  if (k->typ) tstav(k, k->tid, 3);
  k->typ = 0;
  return 0;
}

int BeginReceipt(int h, int typ, int nast, const char *tid)
{
  Kasa *k = kasa(h);
  if (!k) return E_HAN;
  if (k->typ) return E_BUSY;
  if (typ < 1 || typ > 6 || nast < 1 || nast > 4 || !*tid) return E_PAR;
  k->typ = typ; k->suma = 0;
  memset(k->plat, 0, sizeof k->plat);
  snprintf(k->tid, sizeof k->tid, "%s", tid);
  k->hash = 2166136261u; mix(k, tid);
  tstav(k, tid, 6);
  return 0;
}

/* typ polozky 1 predaj, 2 storno, 3 vratenie (len v doklade 2 a s odkazom na povodny doklad) */
int SaleItemTxt(int h, int t, const char *naz, const char *cena, const char *mnoz, int vat, int reg,
  const char *jcena, const char *mj, const char *org, const char *pre, const char *post)
{
  Kasa *k = kasa(h);
  long long p, q, x;
  if (!k) return E_HAN;
  if (!k->typ) return E_OPEN;
  if (k->typ == 3 || k->typ == 4 || t < 1 || t > 3 || (t == 3) != (k->typ == 2)) return E_TYP;
  if (vat < 0 || vat > 7 || !aDph[vat][0][0]) return E_VAT;
  if (!*naz || amt(cena, 2, &p) || amt(mnoz, 3, &q) || (t == 3 && !*org)) return E_PAR;
  x = p * q;
  x = (x + (x < 0 ? -500 : 500)) / 1000;
  k->suma += t == 2 ? -x : x;
  mix(k, naz); mix(k, cena); mix(k, mnoz);
  return 0;
}

int PrintSubtotalTxt(int h, const char *suma, const char *post)
{
  Kasa *k = kasa(h);
  long long s;
  if (!k) return E_HAN;
  if (!k->typ) return E_OPEN;
  if (amt(suma, 2, &s)) return E_PAR;
  return s == k->suma ? 0 : E_SUB;
}

/* platidlo cislom 1-3 alebo nazvom zo zoznamu */
static int platba(Kasa *k, const char *cel, const char *sum, const char *pl)
{
  long long c, s;
  int n = 0, i;
  if (!k->typ) return E_OPEN;
  if (k->typ == 3 || k->typ == 4) return E_TYP;
  for (i = 1; i < 6; i++) if (!strcmp(pl, aPlat[i]) && strcmp(pl, "NIL")) n = i;
  if (pl[0] >= '1' && pl[0] <= '3' && !pl[1]) n = pl[0] - '0';
  if (!n || amt(cel, 2, &c) || amt(sum, 2, &s) || s <= 0) return E_PAR;
  if (c != k->suma) return E_SUB;
  k->plat[n] += s;
  mix(k, sum);
  return 0;
}

int PaymentTxt(int h, const char *cel, const char *sum, const char *pl, const char *pre, const char *post)
{
  Kasa *k = kasa(h);
  return k ? platba(k, cel, sum, pl) : E_HAN;
}

int EndFiscalReceipt(int h, int sep)
{
  Kasa *k = kasa(h);
  long long pl = 0;
  int i;
  char t[64], c[24], *o;
  if (!k) return E_HAN;
  if (!k->typ) return E_OPEN;
  for (i = 1; i < 6; i++) pl += k->plat[i];
  if (k->typ == 3 || k->typ == 4 ? k->suma <= 0 : k->suma < 0 || pl < k->suma) return E_PAY;
  sprintf(t, "%d", ++k->pocit); mix(k, t); mix(k, datum(k, k->dat));
  strcpy(k->uid, "O-"); hexs(k->hash, 32, k->uid + 2);
  hexs(k->hash ^ 0x9e3779b9u, 40, t);
  for (i = 0, o = k->okp; i < 40; i++) { if (i && i % 8 == 0) *o++ = '-'; *o++ = t[i]; }
  *o = 0;
  hexs(k->hash * 2654435761u, 64, k->pkp);
  k->stat = 1; k->lsuma = k->suma;
  strcpy(k->ltid, k->tid);
  if (k->typ == 3) k->vklad += k->suma;
  else if (k->typ == 4) k->vyber += k->suma;
  else if (k->typ == 2) { k->vrat += k->suma; k->obrat -= k->suma; }
  else
  {
    k->obrat += k->suma;
    for (i = 1; i < 6; i++) k->tot[i] += k->plat[i];
    k->tot[1] -= pl - k->suma;     /* vydavok z hotovosti */
  }
  tstav(k, k->tid, 2);
  snprintf(t, sizeof t, "Doklad %d typ %d suma %s", k->pocit, k->typ, fmt(k->suma, c));
  zapis(k, t);
  k->typ = 0;
  return 0;
}

static int data(Kasa *k, int id, char *t)
{
  switch (id)
  {
    case 1: datum(k, t); break;
    case 2: fmt(k->obrat, t); break;
    case 3: sprintf(t, "%d", k->pocit); break;
    case 4: fmt(k->vklad, t); break;
    case 5: fmt(k->vyber, t); break;
    case 6: fmt(k->tot[1], t); break;
    case 7: fmt(k->tot[3], t); break;
    case 8: fmt(k->tot[2] + k->tot[4] + k->tot[5], t); break;
    case 9: fmt(k->vrat, t); break;
    case 10: sprintf(t, "%d", k->pocit ? k->stat : -1); break;
    case 11: strcpy(t, k->uid); break;
    case 12: strcpy(t, k->okp); break;
    case 13: strcpy(t, k->pkp); break;
    case 14: strcpy(t, k->dat); break;
    case 15: fmt(k->lsuma, t); break;
    case 16: strcpy(t, k->ltid); break;
    default: return E_PAR;
  }
  return 0;
}

static const char *vlast(Kasa *k, int n, char *t)
{
  long long pl = 0;
  int i;
  for (i = 1; i < 6; i++) pl += k->plat[i];
  if (n == 1) { sprintf(t, "%d", !k->typ ? 1 : !pl ? 2 : pl < k->suma ? 3 : 4); return t; }
  if (n == 3) return k->typ ? "1" : "0";
  if (n == 5) { sprintf(t, "%d", k->typ); return t; }
  return n > 0 && n < 100 && k->prop[n][0] ? k->prop[n] : NULL;
}

int SendCommand(int h, const char *cmd, const char *par)
{
  Kasa *k = kasa(h);
  char b[1024], t[96], *a[10], *p;
  const char *v;
  int n = 1, i;
  long long x;
  struct tm d = { 0 };
  if (!k) return E_HAN;
  k->odp[0] = 0;
  snprintf(b, sizeof b, "%s", par ? par : "");
  for (a[0] = p = b; n < 10 && (p = strchr(p, '\t')); ) { *p++ = 0; a[n++] = p; }
  for (i = n; i < 10; i++) a[i] = "";
  n = atoi(a[0]);
  if (!strcmp(cmd, "gP") || !strcmp(cmd, "getProperty"))
    return (v = vlast(k, n, t)) ? odp(k, "%s\t%s", a[0], v) : E_PAR;
  if (!strcmp(cmd, "setProperty"))
  {
    sprintf(t, ",%d,", n);
    if (!strstr(",6,22,34,35,71,", t) || strlen(a[1]) != 1 || a[1][0] < '0' || a[1][0] > (n == 22 ? '4' : '1'))
      return E_PAR;
    strcpy(k->prop[n], a[1]);
    return odp(k, "%s\t%s", a[0], a[1]);
  }
  if (!strcmp(cmd, "gDT")) return odp(k, "%s\t%s", a[0], datum(k, t));
  if (!strcmp(cmd, "setDate"))
  {
    if (strlen(a[0]) != 14 || sscanf(a[0], "%2d%2d%4d%2d%2d%2d", &d.tm_mday, &d.tm_mon, &d.tm_year,
        &d.tm_hour, &d.tm_min, &d.tm_sec) != 6) return E_PAR;
    d.tm_mon--; d.tm_year -= 1900; d.tm_isdst = -1;
    k->posun = (long)(mktime(&d) - time(NULL));
    return 0;
  }
  if (!strcmp(cmd, "displayTextAt")) return 0;
  if (!strcmp(cmd, "getHeaderLine") || !strcmp(cmd, "getTrailerLine"))
  {
    if (n < 1 || n > 9) return E_PAR;
    return odp(k, "%s\t%s", a[0], cmd[3] == 'H' ? k->head[n - 1] : k->trail[n - 1]);
  }
  if (!strcmp(cmd, "setHeaderLines") || !strcmp(cmd, "setTrailerLines"))
  {
    for (i = 0; i < 9; i++) snprintf(cmd[3] == 'H' ? k->head[i] : k->trail[i], 64, "%s", a[i]);
    return 0;
  }
  if (!strcmp(cmd, "printRecCash"))
  {
    if (k->typ != 3 && k->typ != 4) return k->typ ? E_TYP : E_OPEN;
    if (amt(a[0], 2, &x) || x <= 0) return E_PAR;
    k->suma += x; mix(k, a[0]);
    return 0;
  }
  if (!strcmp(cmd, "pRT")) return platba(k, a[0], a[1], a[2]);
  if (!strcmp(cmd, "getTransactionStatus")) return odp(k, "%s\t%d", a[0], tstav(k, a[0], 0));
  if (!strcmp(cmd, "getNextLogRecord"))
  {
    n = n + 1 > k->nlog - NL + 1 ? n + 1 : k->nlog - NL + 1;
    if (n < 1) n = 1;
    if (n > k->nlog) return odp(k, "-2\t\t\t0");
    i = (n - 1) % NL;
    return odp(k, "%d\t%s\t%s\t%d", n < k->nlog ? n : -1, k->log[i], k->logdt[i], n);
  }
  if (!strcmp(cmd, "printUnsentDataMsgReport"))
  {
    if (strlen(a[2]) != 12 || strlen(a[3]) != 12) return E_PAR;
    k->pct = 0;
    zapis(k, "Neodoslane data");
    return 0;
  }
  if (!strcmp(cmd, "oP"))
  {
    k->pct = k->pct < 100 ? k->pct + 50 : 100;
    return odp(k, "%s\t%3d", a[0], k->pct);
  }
  if (!strcmp(cmd, "getData")) return data(k, n, t) ? E_PAR : odp(k, "%s\t%s", a[0], t);
  if (!strcmp(cmd, "getVat"))
    return *a[0] && n >= 0 && n < 8 ? odp(k, "%s\t%s\t%s", a[0], aDph[n][0], aDph[n][1]) : E_PAR;
  if (!strcmp(cmd, "getPayment")) return n >= 1 && n < 6 ? odp(k, "%s\t%s", a[0], aPlat[n]) : E_PAR;
  if (!strcmp(cmd, "printXReport") || !strcmp(cmd, "printZReport"))
  {
    if (k->typ) return E_BUSY;
    if (cmd[5] == 'Z') { k->obrat = k->vklad = k->vyber = k->vrat = 0; memset(k->tot, 0, sizeof k->tot); }
    zapis(k, cmd + 5);
    return 0;
  }
  if (!strcmp(cmd, "printCopy"))
  {
    if (!k->pocit) return E_NIC;
    zapis(k, "Kopia dokladu");
    return 0;
  }
  if (!strcmp(cmd, "openDrawer")) return n == 1 || n == 2 ? 0 : E_PAR;
  if (!strcmp(cmd, "resetPrinter")) return Abort(h);
  return E_CMD;
}

int GetLastCommandResponse(int h, char *buf, int len)
{
  Kasa *k = kasa(h);
  if (!k) return E_HAN;
  if (!buf || len < 1) return E_PAR;
  snprintf(buf, len, "%s", k->odp);
  return 0;
}

int GetErrorText(int h, int lang, int code, char *buf, int len)
{
  if (!buf || len < 1) return E_PAR;
  if (code >= 0 && code <= E_NIC) snprintf(buf, len, "%s", aChyby[code]);
  else snprintf(buf, len, "Neznáma chyba %d.", code);
  return 0;
}
