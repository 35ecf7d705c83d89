/*
 * Stand-in for ntdsapi.dll, the Windows directory-service library (DsBindW, DsBindWithCredW, DsUnBindW,
 * DsMakePasswordCredentialsW, DsFreePasswordCredentials, DsCrackNamesW, DsFreeNameResultW), which does
 * not exist on Linux. It binds over LDAP (libldap) to the domain controller named in DsBind and answers
 * DsCrackNames by LDAP lookups in that controller's default naming context.
 * Strings are UTF-16 (what .NET marshals for CharSet.Unicode). Credentials are sent as a simple bind:
 * a user given as "user@dnsdomain" or "DOMAIN\user" as it is, else with its domain ("DOMAIN\user" for a
 * NetBIOS domain, "user@domain" for a DNS one). Default credentials (DsBindW, or DsMakePasswordCredentialsW
 * with all NULL) bind anonymously; a DC that refuses anonymous searches then answers DS_NAME_ERROR_RESOLVING.
 */
#define _GNU_SOURCE
#include <ldap.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef uint16_t WCHAR;
typedef uint32_t DWORD;

enum { ERR_ACCESS_DENIED = 5, ERR_NOT_ENOUGH_MEMORY = 8, ERR_INVALID_PARAMETER = 87,
       ERR_NO_SUCH_DOMAIN = 1355, RPC_S_SERVER_UNAVAILABLE = 1722 };
enum { UNKNOWN_NAME, FQDN_1779, NT4_ACCOUNT, DISPLAY, UNIQUE_ID = 6, CANONICAL, USER_PRINCIPAL,
       CANONICAL_EX, SERVICE_PRINCIPAL, SID_OR_SID_HISTORY, DNS_DOMAIN };
enum { NO_ERROR, RESOLVING, NOT_FOUND, NOT_UNIQUE, NO_MAPPING, DOMAIN_ONLY, NO_SYNTACTICAL_MAPPING };
enum { FLAG_SYNTACTICAL_ONLY = 1 };

typedef struct { char *user, *domain, *password; } Credentials;
typedef struct { LDAP *ld; char *nc, *netbios; } DsHandle;
typedef struct { DWORD status; WCHAR *domain, *name; } NameResultItem;
typedef struct { DWORD count; NameResultItem *items; } NameResult;

static char *to_utf8(const WCHAR *s)
{
    if (!s) return NULL;
    size_t n = 0;
    while (s[n]) n++;
    char *out = malloc(n * 3 + 1), *p = out;
    if (!out) return NULL;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) *p++ = c;
        else if (c < 0x800) { *p++ = 0xC0 | c >> 6; *p++ = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { *p++ = 0xE0 | c >> 12; *p++ = 0x80 | (c >> 6 & 0x3F); *p++ = 0x80 | (c & 0x3F); }
        else { *p++ = 0xF0 | c >> 18; *p++ = 0x80 | (c >> 12 & 0x3F); *p++ = 0x80 | (c >> 6 & 0x3F); *p++ = 0x80 | (c & 0x3F); }
    }
    *p = 0;
    return out;
}

static WCHAR *to_utf16(const char *s)
{
    if (!s) return NULL;
    WCHAR *out = malloc((strlen(s) + 1) * sizeof(WCHAR)), *p = out;
    const unsigned char *u = (const unsigned char *)s;
    if (!out) return NULL;
    while (*u) {
        uint32_t c = *u++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more) c &= 0x3F >> more;
        while (more-- && (*u & 0xC0) == 0x80) c = c << 6 | (*u++ & 0x3F);
        if (c >= 0x10000) { c -= 0x10000; *p++ = 0xD800 | c >> 10; c = 0xDC00 | (c & 0x3FF); }
        *p++ = c;
    }
    *p = 0;
    return out;
}

/* Joins the RDN values of dn: the DC= ones with '.' (the DNS domain name), or, for the canonical name
 * (form 1, or 2 for the extended form), the DNS domain followed by the other values from the top down,
 * each after a '/' (the last one after a '\n' in the extended form). */
static char *from_dn(const char *dn, int canonical)
{
    LDAPDN parsed;
    if (ldap_str2dn(dn, &parsed, LDAP_DN_FORMAT_LDAPV3) != LDAP_SUCCESS) return NULL;
    char *out = calloc(1, 2 * strlen(dn) + 2), *p = out, *last = NULL;
    int n = 0;
    while (parsed[n]) n++;
    for (int pass = 0; out && pass < 1 + !!canonical; pass++)
        for (int k = 0; k < n; k++) {
            LDAPAVA *ava = parsed[pass ? n - 1 - k : k][0];
            int dc = ava->la_attr.bv_len == 2 && strncasecmp(ava->la_attr.bv_val, "DC", 2) == 0;
            if (dc != (pass == 0)) continue;
            if (pass) last = p;
            if (p != out) *p++ = pass ? '/' : '.';
            for (ber_len_t i = 0; i < ava->la_value.bv_len; i++) {
                char c = ava->la_value.bv_val[i];
                if (pass && (c == '/' || c == '\\')) *p++ = '\\';
                *p++ = c;
            }
        }
    if (out && canonical && !last) *(last = p) = '/';
    if (out && canonical == 2) *last = '\n';
    ldap_dnfree(parsed);
    return out;
}

static char *filter_escape(const char *s)
{
    char *out = malloc(strlen(s) * 3 + 1), *p = out;
    for (; out && *s; s++)
        p += strchr("*()\\", *s) ? sprintf(p, "\\%02x", (unsigned char)*s) : (*p = *s, 1);
    if (out) *p = 0;
    return out;
}

static char *entry_dn(LDAP *ld, LDAPMessage *e)
{
    char *dn = ldap_get_dn(ld, e), *out = dn ? strdup(dn) : NULL;
    ldap_memfree(dn);
    return out;
}

static int search(DsHandle *ds, const char *base, int scope, const char *filter, LDAPMessage **res)
{
    static char *attrs[] = { "sAMAccountName", "displayName", "objectGUID", "userPrincipalName",
                             "servicePrincipalName", NULL };
    *res = NULL;
    return ldap_search_ext_s(ds->ld, base, scope, filter, attrs, 0, NULL, NULL, NULL, 2, res);
}

/* Finds the object that a canonical name ("dns.domain/Folder/Name") names, one level at a time. */
static int search_canonical(DsHandle *ds, char *name, LDAPMessage **res)
{
    char *domain = from_dn(ds->nc, 0), *dn = strdup(ds->nc), *part = name, *w = name, *filter, *esc;
    int rc = domain && dn ? LDAP_SUCCESS : LDAP_NO_MEMORY, last = 0;
    *res = NULL;
    for (char *r = name; rc == LDAP_SUCCESS && !last; r++) {
        if (*r == '\\' && r[1]) { *w++ = *++r; continue; }
        if (*r && *r != '/' && *r != '\n') { *w++ = *r; continue; }
        last = !*r;
        *w = 0;
        if (part == name) rc = strcasecmp(part, domain) ? LDAP_NO_SUCH_OBJECT : LDAP_SUCCESS;
        else if (*part && (esc = filter_escape(part)) && asprintf(&filter, "(name=%s)", esc) > 0) {
            rc = search(ds, dn, LDAP_SCOPE_ONELEVEL, filter, res);
            free(esc); free(filter); free(dn);
            dn = rc == LDAP_SUCCESS && ldap_count_entries(ds->ld, *res) == 1 ? entry_dn(ds->ld, ldap_first_entry(ds->ld, *res)) : NULL;
            if (rc == LDAP_SUCCESS && !dn) rc = LDAP_NO_SUCH_OBJECT;
            ldap_msgfree(*res); *res = NULL;
        }
        part = w = r + 1;
    }
    if (rc == LDAP_SUCCESS) rc = search(ds, dn, LDAP_SCOPE_BASE, "(objectClass=*)", res);
    free(domain); free(dn);
    return rc;
}

static char *value(LDAP *ld, LDAPMessage *e, char *attr)
{
    struct berval **v = e ? ldap_get_values_len(ld, e, attr) : NULL;
    char *out = v && v[0] ? strndup(v[0]->bv_val, v[0]->bv_len) : NULL;
    ldap_value_free_len(v);
    return out;
}

static DWORD guess_format(const char *name)
{
    if (strncasecmp(name, "S-1-", 4) == 0) return SID_OR_SID_HISTORY;
    if (name[0] == '{') return UNIQUE_ID;
    switch (name[strcspn(name, "=\\/\n@")]) {
    case '=': return FQDN_1779;
    case '\\': return NT4_ACCOUNT;
    case '/': case '\n': return CANONICAL;
    case '@': return USER_PRINCIPAL;
    }
    return DISPLAY;
}

/* Translates one name; *domain and *out are NULL or allocated. */
static DWORD crack(DsHandle *ds, DWORD flags, DWORD offered, DWORD desired, char *name, char **domain, char **out)
{
    LDAPMessage *res = NULL, *e = NULL;
    char *dn = NULL, *base = NULL, *filter = NULL, *esc = filter_escape(name), *sep, *s;
    int rc = LDAP_SUCCESS, scope = LDAP_SCOPE_SUBTREE, n;
    DWORD status = NOT_FOUND;
    *domain = *out = NULL;
    if (!esc) return RESOLVING;
    if (offered == UNKNOWN_NAME) offered = guess_format(name);
    if (flags & FLAG_SYNTACTICAL_ONLY) {
        if (offered != FQDN_1779 || (desired != FQDN_1779 && desired != CANONICAL && desired != CANONICAL_EX && desired != DNS_DOMAIN)) {
            free(esc);
            return NO_SYNTACTICAL_MAPPING;
        }
        dn = strdup(name);
        status = NO_ERROR;
    } else switch (offered) {
    case FQDN_1779: base = strdup(name); scope = LDAP_SCOPE_BASE; break;
    case NT4_ACCOUNT:
        sep = strchr(name, '\\');
        if (!ds->netbios) status = RESOLVING;
        else if (sep && (size_t)(sep - name) == strlen(ds->netbios) && strncasecmp(name, ds->netbios, sep - name) == 0) {
            if (sep[1] && (s = filter_escape(sep + 1))) { asprintf(&filter, "(sAMAccountName=%s)", s); free(s); }
            else { base = strdup(ds->nc); scope = LDAP_SCOPE_BASE; }
        }
        break;
    case DISPLAY: asprintf(&filter, "(displayName=%s)", esc); break;
    case UNIQUE_ID:
        n = strlen(name);
        if (n > 2 && name[n - 1] == '}') asprintf(&base, "<GUID=%.*s>", n - 2, name + 1);
        scope = LDAP_SCOPE_BASE;
        break;
    case CANONICAL: case CANONICAL_EX: rc = search_canonical(ds, name, &res); break;
    case USER_PRINCIPAL:
        s = from_dn(ds->nc, 0);
        sep = strrchr(esc, '@');
        if (s && sep && strcasecmp(sep + 1, s) == 0)
            asprintf(&filter, "(|(userPrincipalName=%s)(&(!(userPrincipalName=*))(sAMAccountName=%.*s)))", esc, (int)(sep - esc), esc);
        else asprintf(&filter, "(userPrincipalName=%s)", esc);
        free(s);
        break;
    case SERVICE_PRINCIPAL: asprintf(&filter, "(servicePrincipalName=%s)", esc); break;
    case SID_OR_SID_HISTORY: asprintf(&base, "<SID=%s>", name); scope = LDAP_SCOPE_BASE; break;
    case DNS_DOMAIN:
        s = from_dn(ds->nc, 0);
        if (s && strcasecmp(s, name) == 0) { base = strdup(ds->nc); scope = LDAP_SCOPE_BASE; }
        free(s);
        break;
    }
    if (base || filter) rc = search(ds, base ? base : ds->nc, scope, filter ? filter : "(objectClass=*)", &res);
    if (res && (rc == LDAP_SUCCESS || rc == LDAP_SIZELIMIT_EXCEEDED)) {
        n = ldap_count_entries(ds->ld, res);
        status = n == 0 ? NOT_FOUND : n > 1 ? NOT_UNIQUE : NO_ERROR;
        if (n == 1) dn = entry_dn(ds->ld, e = ldap_first_entry(ds->ld, res));
    } else if (rc != LDAP_SUCCESS && rc != LDAP_NO_SUCH_OBJECT && rc != LDAP_INVALID_DN_SYNTAX) status = RESOLVING;
    if (dn) {
        *domain = from_dn(dn, 0);
        switch (desired) {
        case FQDN_1779: *out = strdup(dn); break;
        case NT4_ACCOUNT:
            s = value(ds->ld, e, "sAMAccountName");
            if (!ds->netbios) status = RESOLVING;
            else if (s || strcasecmp(dn, ds->nc) == 0) asprintf(out, "%s\\%s", ds->netbios, s ? s : "");
            free(s);
            break;
        case DISPLAY: *out = value(ds->ld, e, "displayName"); break;
        case UNIQUE_ID: {
            struct berval **v = ldap_get_values_len(ds->ld, e, "objectGUID");
            unsigned char *g = v && v[0] && v[0]->bv_len == 16 ? (unsigned char *)v[0]->bv_val : NULL;
            if (g) asprintf(out, "{%02x%02x%02x%02x-%02x%02x-%02x%02x-%02x%02x-%02x%02x%02x%02x%02x%02x}", g[3], g[2],
                            g[1], g[0], g[5], g[4], g[7], g[6], g[8], g[9], g[10], g[11], g[12], g[13], g[14], g[15]);
            ldap_value_free_len(v);
            break;
        }
        case CANONICAL: case CANONICAL_EX:
            *out = from_dn(dn, desired == CANONICAL_EX ? 2 : 1);
            break;
        case USER_PRINCIPAL: *out = value(ds->ld, e, "userPrincipalName"); break;
        case SERVICE_PRINCIPAL: *out = value(ds->ld, e, "servicePrincipalName"); break;
        case DNS_DOMAIN: *out = *domain ? strdup(*domain) : NULL; break;
        }
        if (status == NO_ERROR && !*out) status = flags & FLAG_SYNTACTICAL_ONLY ? NO_SYNTACTICAL_MAPPING : NO_MAPPING;
    }
    ldap_msgfree(res);
    free(dn); free(base); free(filter); free(esc);
    return status;
}

static char *opt_utf8(const WCHAR *s)
{
    char *out = to_utf8(s);
    if (out && !*out) { free(out); out = NULL; }
    return out;
}

DWORD DsMakePasswordCredentialsW(const WCHAR *user, const WCHAR *domain, const WCHAR *password, void **pAuthIdentity)
{
    if (!pAuthIdentity) return ERR_INVALID_PARAMETER;
    *pAuthIdentity = NULL;
    if (!user && (domain || password)) return ERR_INVALID_PARAMETER;
    Credentials *c = calloc(1, sizeof *c);
    if (!c) return ERR_NOT_ENOUGH_MEMORY;
    c->user = opt_utf8(user);
    c->domain = opt_utf8(domain);
    c->password = to_utf8(password);
    *pAuthIdentity = c;
    return 0;
}

void DsFreePasswordCredentials(void *authIdentity)
{
    Credentials *c = authIdentity;
    if (!c) return;
    if (c->password) memset(c->password, 0, strlen(c->password));
    free(c->user); free(c->domain); free(c->password); free(c);
}

DWORD DsUnBindW(void **phDS)
{
    DsHandle *ds = phDS ? *phDS : NULL;
    if (!ds) return ERR_INVALID_PARAMETER;
    if (ds->ld) ldap_unbind_ext_s(ds->ld, NULL, NULL);
    free(ds->nc); free(ds->netbios); free(ds);
    *phDS = NULL;
    return 0;
}

DWORD DsBindWithCredW(const WCHAR *domainControllerName, const WCHAR *dnsDomainName, void *authIdentity, void **phDS)
{
    static char *rootAttrs[] = { "defaultNamingContext", "configurationNamingContext", NULL };
    static char *partitionAttrs[] = { "nETBIOSName", NULL };
    Credentials *c = authIdentity;
    char *dc = opt_utf8(domainControllerName), *dns = opt_utf8(dnsDomainName), *host = dc ? dc : dns;
    char *uri = NULL, *who = NULL, *config = NULL, *base = NULL, *filter = NULL;
    struct berval password = { 0, "" };
    struct timeval timeout = { 10, 0 };
    LDAPMessage *res = NULL;
    DsHandle *ds = NULL;
    int rc, version = LDAP_VERSION3;
    DWORD err = 0;
    if (!phDS) err = ERR_INVALID_PARAMETER;
    else if (!host) err = ERR_NO_SUCH_DOMAIN;
    else if (!(ds = calloc(1, sizeof *ds))) err = ERR_NOT_ENOUGH_MEMORY;
    if (err) goto done;
    *phDS = NULL;
    while (*host == '\\') host++;
    if (c && c->user) {
        if (strpbrk(c->user, "@\\") || !c->domain) who = strdup(c->user);
        else asprintf(&who, strchr(c->domain, '.') ? "%2$s@%1$s" : "%s\\%s", c->domain, c->user);
        if (c->password) password = (struct berval){ strlen(c->password), c->password };
    }
    asprintf(&uri, "ldap://%s", host);
    rc = ldap_initialize(&ds->ld, uri);
    if (rc == LDAP_SUCCESS) {
        ldap_set_option(ds->ld, LDAP_OPT_PROTOCOL_VERSION, &version);
        ldap_set_option(ds->ld, LDAP_OPT_REFERRALS, LDAP_OPT_OFF);
        ldap_set_option(ds->ld, LDAP_OPT_NETWORK_TIMEOUT, &timeout);
        rc = ldap_sasl_bind_s(ds->ld, who, LDAP_SASL_SIMPLE, &password, NULL, NULL, NULL);
    }
    if (rc == LDAP_SUCCESS)
        rc = ldap_search_ext_s(ds->ld, "", LDAP_SCOPE_BASE, "(objectClass=*)", rootAttrs, 0, NULL, NULL, NULL, 0, &res);
    if (rc == LDAP_SUCCESS) {
        ds->nc = value(ds->ld, ldap_first_entry(ds->ld, res), "defaultNamingContext");
        config = value(ds->ld, ldap_first_entry(ds->ld, res), "configurationNamingContext");
        ldap_msgfree(res); res = NULL;
        /* the NetBIOS domain name; an anonymous bind may not read it, and then NT4 names are not resolved */
        if (ds->nc && config && asprintf(&base, "CN=Partitions,%s", config) > 0 && asprintf(&filter, "(nCName=%s)", ds->nc) > 0
            && ldap_search_ext_s(ds->ld, base, LDAP_SCOPE_ONELEVEL, filter, partitionAttrs, 0, NULL, NULL, NULL, 0, &res) == LDAP_SUCCESS)
            ds->netbios = value(ds->ld, ldap_first_entry(ds->ld, res), "nETBIOSName");
        ldap_msgfree(res);
        if (!ds->nc) rc = LDAP_NO_SUCH_OBJECT;
    }
    if (rc == LDAP_INVALID_CREDENTIALS || rc == LDAP_INAPPROPRIATE_AUTH || rc == LDAP_STRONG_AUTH_REQUIRED
        || rc == LDAP_INSUFFICIENT_ACCESS || rc == LDAP_UNWILLING_TO_PERFORM) err = ERR_ACCESS_DENIED;
    else if (rc != LDAP_SUCCESS) err = dc ? RPC_S_SERVER_UNAVAILABLE : ERR_NO_SUCH_DOMAIN;
    if (err) DsUnBindW((void **)&ds);
    else *phDS = ds;
done:
    free(dc); free(dns); free(uri); free(who); free(config); free(base); free(filter);
    return err;
}

DWORD DsBindW(const WCHAR *domainControllerName, const WCHAR *dnsDomainName, void **phDS)
{
    return DsBindWithCredW(domainControllerName, dnsDomainName, NULL, phDS);
}

static int valid_format(DWORD format, int input)
{
    return format <= DNS_DOMAIN && format != 4 && format != 5 && (input || format != UNKNOWN_NAME);
}

DWORD DsCrackNamesW(void *hDS, DWORD flags, DWORD formatOffered, DWORD formatDesired, DWORD cNames,
                    const WCHAR **rpNames, NameResult **ppResult)
{
    DsHandle *ds = hDS;
    if (!ds || !ppResult || (cNames && !rpNames) || !valid_format(formatOffered, 1) || !valid_format(formatDesired, 0))
        return ERR_INVALID_PARAMETER;
    NameResult *result = calloc(1, sizeof *result + cNames * sizeof(NameResultItem));
    if (!(*ppResult = result)) return ERR_NOT_ENOUGH_MEMORY;
    result->count = cNames;
    result->items = (NameResultItem *)(result + 1);
    for (DWORD i = 0; i < cNames; i++) {
        char *name = to_utf8(rpNames[i]), *domain = NULL, *out = NULL;
        result->items[i].status = name ? crack(ds, flags, formatOffered, formatDesired, name, &domain, &out) : NOT_FOUND;
        result->items[i].domain = to_utf16(domain);
        result->items[i].name = to_utf16(out);
        free(name); free(domain); free(out);
    }
    return 0;
}

void DsFreeNameResultW(NameResult *result)
{
    if (!result) return;
    for (DWORD i = 0; i < result->count; i++) { free(result->items[i].domain); free(result->items[i].name); }
    free(result);
}
