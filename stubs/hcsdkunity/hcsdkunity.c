/*
 * Stand-in for hcsdkunity, the TalriNix SDK's phone-side native library (not the real one): every function
 * that Natives.cs imports, with its state kept in memory. Data that a real phone would fetch (products,
 * prices, offers, friends, bonuses) comes from this library's own property table, which the game fills
 * through stringsSetProperty, stringsReadFile or AddExtraProperties. Billing answers unpaid, sign-in has one
 * local user, ads and articles keep only their visibility, the demo check stays in force (no licence can be
 * confirmed here). Strings that C# reads with Utils.IntPtrReader are int32 length + int32 chars; what C#
 * frees is malloc'd. Log lines go to stdout, and are appended to the file named by HCSDK_LOG when set.
 */
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <stb/stb_image.h>

#define EXPORT __attribute__((visibility("default")))
#define MAX_PROFILES 32
#define MAX_TABLES 64
#define MAX_ACHIEVEMENTS 512
#define NETWORKS 6

typedef void (*int_cb)(int);
typedef void (*int2_cb)(int, int);
typedef void (*ptr_cb)(void *);
typedef void *(*save_cb_t)(void);
typedef void (*purchase_cb_t)(int, int, const char *, const char *, int);
typedef void (*products_cb_t)(char **, char **, int);
typedef void (*submit_cb_t)(int, int, int, int);
typedef void (*scores_cb_t)(int, int *, char **, char **, int, int);
typedef void (*achievements_cb_t)(int, int *, int *, int);
typedef void (*friends_cb_t)(void *, void *, void *, void *);
typedef void (*data_cb_t)(char **, void **, int *, int);
typedef void (*offers_cb_t)(int, char **, char **, char **, char **, char **);
typedef void (*bonuses_cb_t)(char **, char **, int);
typedef void (*time_cb_t)(int64_t, int);

typedef struct { char *key; char *value; int len; } kv_t;
typedef struct { kv_t *items; int count; } table_t;
typedef struct { char *name; int scores[MAX_TABLES]; unsigned char *save; int save_len; } profile_t;
typedef struct { void *pixels; int32_t width; int32_t height; } image32_t;
typedef struct { int connected; int type; const char *type_string; int subtype; const char *subtype_string; } connection_t;

static const char *network_names[NETWORKS] = { "FACEBOOK", "GAMECENTER", "GOOGLE_PLAY_GAMES", "FAKE", "VK", "YOURCRAFT" };

static struct {
	int inited, width, height, elapsed, frames, pointer_x, pointer_y, utf_mode;
	char **locales; int locale_count, locale;
	table_t props, permanent, social_data;
	profile_t profiles[MAX_PROFILES]; int profile_count, active;
	unsigned char *server_save; int server_save_len, has_server_save;
	int ad_inited[2], ad_visible[2], sa_inited, sa_button, sa_shown;
	int logged[NETWORKS];
	int ach_id[MAX_ACHIEVEMENTS], ach_value[MAX_ACHIEVEMENTS], ach_count;
	ptr_cb load_cb, load_from_server_cb; save_cb_t save_cb; int_cb exists_cb, show_achievements_cb;
	purchase_cb_t purchase_cb; products_cb_t products_cb; int2_cb login_cb, logout_cb, publish_cb;
	friends_cb_t friends_cb; submit_cb_t submit_cb; scores_cb_t scores_cb; achievements_cb_t achievements_cb;
	offers_cb_t offers_cb; bonuses_cb_t bonuses_cb; time_cb_t time_cb;
} s = { .active = -1 };

/* buffers handed to C# that C# does not free: each kept until the same call comes again */
static void *kept[16];
enum { K_SHORT, K_FULL, K_SHORTS, K_FONT, K_PROP, K_XPROP, K_NAME, K_NETWORK, K_SKU, K_DEVICE, K_META };

static void logf_(const char *fmt, ...)
{
	va_list args;
	const char *path = getenv("HCSDK_LOG");
	FILE *files[2] = { stdout, path ? fopen(path, "a") : NULL };
	for (int i = 0; i < 2; i++) {
		if (!files[i])
			continue;
		va_start(args, fmt);
		fputs("[hcsdkunity] ", files[i]);
		vfprintf(files[i], fmt, args);
		fputc('\n', files[i]);
		va_end(args);
	}
	fflush(stdout);
	if (files[1])
		fclose(files[1]);
}

static char *dup_(const char *str)
{
	return str ? strdup(str) : NULL;
}

static void *keep(int slot, void *ptr)
{
	free(kept[slot]);
	return kept[slot] = ptr;
}

/* IntPtrReader string: int32 length + one int32 per UTF-16 unit (UTF-8 decoded up to three bytes) */
static void *reader_string(const char *str)
{
	size_t n = str ? strlen(str) : 0;
	int32_t *out = malloc(4 * (n + 1)), count = 0;
	const unsigned char *p = (const unsigned char *)(str ? str : "");
	while (*p) {
		int c = *p++;
		if (c >= 0xE0 && p[0] && p[1]) { c = ((c & 0x0F) << 12) | ((p[0] & 0x3F) << 6) | (p[1] & 0x3F); p += 2; }
		else if (c >= 0xC0 && p[0]) { c = ((c & 0x1F) << 6) | (p[0] & 0x3F); p++; }
		out[1 + count++] = c;
	}
	out[0] = count;
	return out;
}

static kv_t *table_find(table_t *t, const char *key)
{
	for (int i = 0; key && i < t->count; i++)
		if (!strcmp(t->items[i].key, key))
			return &t->items[i];
	return NULL;
}

static void table_set(table_t *t, const char *key, const void *value, int len)
{
	kv_t *kv = table_find(t, key);
	if (!key)
		return;
	if (!kv) {
		t->items = realloc(t->items, sizeof(kv_t) * (t->count + 1));
		kv = &t->items[t->count++];
		kv->key = strdup(key);
	} else
		free(kv->value);
	kv->value = malloc(len + 1);
	memcpy(kv->value, value, len);
	kv->value[len] = 0;
	kv->len = len;
}

static void table_clear(table_t *t)
{
	for (int i = 0; i < t->count; i++) {
		free(t->items[i].key);
		free(t->items[i].value);
	}
	free(t->items);
	t->items = NULL;
	t->count = 0;
}

static const char *prop(const char *key)
{
	kv_t *kv = table_find(&s.props, key);
	return kv ? kv->value : NULL;
}

static const char *propf(char *buf, const char *fmt, const char *arg)
{
	snprintf(buf, 256, fmt, arg);
	return prop(buf);
}

static void set_prop(const char *key, const char *value)
{
	if (key && value)
		table_set(&s.props, key, value, strlen(value));
}

/* splits str at sep into malloc'd strings, empty entries left out */
static int split(const char *str, const char *sep, char ***out)
{
	char *copy = dup_(str ? str : ""), *save = NULL;
	int n = 0;
	*out = NULL;
	for (char *tok = strtok_r(copy, sep, &save); tok; tok = strtok_r(NULL, sep, &save)) {
		*out = realloc(*out, sizeof(char *) * (n + 1));
		(*out)[n++] = strdup(tok);
	}
	free(copy);
	return n;
}

static void free_split(char **items, int n)
{
	for (int i = 0; i < n; i++)
		free(items[i]);
	free(items);
}

static void *array(int n, size_t size)
{
	return calloc(n > 0 ? n : 1, size);
}

static int product_count(void)
{
	char **skus;
	int n = split(prop("PRODUCTS"), ",", &skus);
	free_split(skus, n);
	return n;
}

/* malloc'd SKU of product index, NULL outside the catalogue */
static char *product_sku(int index)
{
	char **skus, *sku = NULL;
	int n = split(prop("PRODUCTS"), ",", &skus);
	if (index >= 0 && index < n)
		sku = strdup(skus[index]);
	free_split(skus, n);
	return sku;
}

static profile_t *active_profile(void)
{
	return s.active >= 0 ? &s.profiles[s.active] : NULL;
}

/* the game's bytes from its save callback: int32 length + bytes, allocated through nativeAllocateMemory */
static int take_save(unsigned char **data, int *len)
{
	int32_t *buf = s.save_cb ? s.save_cb() : NULL;
	if (!buf)
		return 0;
	free(*data);
	*len = buf[0];
	*data = malloc(*len + 1);
	memcpy(*data, buf + 1, *len);
	free(buf);
	return 1;
}

static void give_load(ptr_cb cb, const unsigned char *data, int len)
{
	int32_t *buf = malloc(4 + len);
	buf[0] = len;
	memcpy(buf + 1, data, len);
	cb(buf);
	free(buf);
}

/* ---- start, frames, input ---- */

EXPORT void RegisterRenderingPlugin(void) {}

EXPORT int nativeInit(int width, int height, const char *locales, int separate_files, int achievements_count, int rms_protocol, int x_key)
{
	if (s.inited)
		return 0;
	s.width = width;
	s.height = height;
	s.locale_count = split(locales, ",", &s.locales);
	s.locale = s.locale_count > 0 ? 0 : -1;
	s.inited = 1;
	logf_("init %dx%d, %d localizations, achievements %d, rms %d", width, height, s.locale_count, achievements_count, rms_protocol);
	return 0;
}

EXPORT int nativeDeinit(void)
{
	free_split(s.locales, s.locale_count);
	table_clear(&s.props);
	table_clear(&s.permanent);
	table_clear(&s.social_data);
	for (int i = 0; i < s.profile_count; i++) {
		free(s.profiles[i].name);
		free(s.profiles[i].save);
	}
	free(s.server_save);
	memset(&s, 0, sizeof(s));
	s.active = -1;
	logf_("deinit");
	return 0;
}

EXPORT int nativeUpdate(int delta) { s.elapsed += delta; return 0; }
EXPORT int nativeDraw(void) { s.frames++; return 0; }
EXPORT int nativePointerPressed(int id, int x, int y) { s.pointer_x = x; s.pointer_y = y; return 0; }
EXPORT int nativePointerReleased(int id, int x, int y) { s.pointer_x = x; s.pointer_y = y; return 0; }
EXPORT int nativePointerMoved(int id, int x, int y) { s.pointer_x = x; s.pointer_y = y; return 0; }

/* ---- server banners and articles: visibility only ---- */

EXPORT void nativeServerADInit(int type, int move_type, int align, int x, int y)
{
	if (type < 0 || type > 1)
		return;
	s.ad_inited[type] = 1;
	logf_("server AD %d init, move %d, align %d at %d,%d", type, move_type, align, x, y);
}

EXPORT void nativeServerADPlay(int type) { if (type >= 0 && type <= 1 && s.ad_inited[type]) s.ad_visible[type] = 1; }
EXPORT void nativeServerADStop(int type) { if (type >= 0 && type <= 1) s.ad_visible[type] = 0; }
EXPORT int nativeGetServerAdSmallBanerVisible(void) { return s.ad_visible[0]; }
EXPORT int nativeGetServerAdFullScreenBanerVisible(void) { return s.ad_visible[1]; }

EXPORT void nativeServerArticlesInit(int channel, int2_cb callback)
{
	s.sa_inited = 1;
	if (callback)
		callback(channel, 0);
}

EXPORT void nativeServerArticlesShowButton(int channel, int x, int y, int anchor) { s.sa_button = s.sa_inited; }
EXPORT void nativeServerArticlesHideButton(int channel) { s.sa_button = 0; }
EXPORT void nativeServerArticlesHide(int channel) { s.sa_shown = 0; }
EXPORT void nativeServerArticlesShow(int channel) { s.sa_shown = s.sa_inited; }
EXPORT int nativeServerArticlesIsShown(int channel) { return s.sa_shown; }
EXPORT int nativeServerArticlesGetArticlesQty(int channel, int flag) { return s.sa_inited ? 0 : -1; }
EXPORT int nativeServerArticlesIsSupported(int channel) { return s.sa_inited; }

/* ---- localizations and properties ---- */

EXPORT void nativeStringsActivateLocalizationIndex(int index)
{
	if (index >= 0 && index < s.locale_count)
		s.locale = index;
}

EXPORT void nativeStringsActivateLocalizationShortName(const char *short_lang)
{
	for (int i = 0; short_lang && i < s.locale_count; i++)
		if (!strcmp(s.locales[i], short_lang))
			s.locale = i;
}

EXPORT int nativeStringsActivateNextLocalization(void)
{
	if (s.locale_count > 0)
		s.locale = (s.locale + 1) % s.locale_count;
	return s.locale;
}

EXPORT int nativeStringsActivatePrevLocalization(void)
{
	if (s.locale_count > 0)
		s.locale = (s.locale + s.locale_count - 1) % s.locale_count;
	return s.locale;
}

EXPORT int nativeIsServerPropLoaded(void) { return 0; }
EXPORT int nativeStringsGetActiveLocalizationIndex(void) { return s.locale; }

EXPORT void *nativeStringsGetActiveLocalizationShort(void)
{
	return keep(K_SHORT, reader_string(s.locale >= 0 ? s.locales[s.locale] : ""));
}

static void *locales_string(int slot)
{
	char joined[1024] = "";
	for (int i = 0; i < s.locale_count; i++)
		snprintf(joined + strlen(joined), sizeof(joined) - strlen(joined), "%s%s", i ? "," : "", s.locales[i]);
	return keep(slot, reader_string(joined));
}

EXPORT void *nativeStringsGetLocalizationsFull(void) { return locales_string(K_FULL); }
EXPORT void *nativeStringsGetLocalizationsShort(void) { return locales_string(K_SHORTS); }
EXPORT void *nativeStringsGetLocalizationsUseSystemFont(void) { return keep(K_FONT, reader_string("")); }
EXPORT int nativeStringsIsUseSystemFont(void) { return 0; }
EXPORT int nativeStringsIsMultilang(void) { return s.locale_count > 1; }
EXPORT void nativeStringsSetUTFReadMode(int mode) { s.utf_mode = mode; }
EXPORT void nativeStringsSetProperty(const char *key, const char *value) { set_prop(key, value); }
EXPORT void nativeStringsGetStrings(void) { logf_("%d properties", s.props.count); }

EXPORT void *nativeStringsGetPropertyStr(const char *key)
{
	const char *value = prop(key);
	return value ? keep(K_PROP, reader_string(value)) : NULL;
}

/* the property in the active localization (KEY_<short>), else KEY */
EXPORT void *nativeStringsGetXProperty(const char *key)
{
	char buf[512];
	const char *value = NULL;
	if (s.locale >= 0 && key) {
		snprintf(buf, sizeof(buf), "%s_%s", key, s.locales[s.locale]);
		value = prop(buf);
	}
	if (!value)
		value = prop(key);
	return value ? keep(K_XPROP, reader_string(value)) : NULL;
}

/* KEY=value lines of a file; from key_from (when given) up to key_until, each key with key_suffix added */
EXPORT void nativeStringsReadFile(const char *file, const char *key_suffix, const char *key_from, const char *key_until)
{
	char line[1024], key[1100];
	int reading = !key_from;
	FILE *f = file ? fopen(file, "r") : NULL;
	if (!f) {
		logf_("strings file not found: %s", file ? file : "(null)");
		return;
	}
	while (fgets(line, sizeof(line), f)) {
		char *eq = strchr(line, '=');
		if (!eq)
			continue;
		*eq = 0;
		eq[strcspn(eq + 1, "\r\n") + 1] = 0;
		if (key_from && !strcmp(line, key_from))
			reading = 1;
		if (key_until && !strcmp(line, key_until))
			break;
		snprintf(key, sizeof(key), "%s%s", line, key_suffix ? key_suffix : "");
		if (reading)
			set_prop(key, eq + 1);
	}
	fclose(f);
}

EXPORT char *nativeStringsGetPropertyStrDef(const char *key, const char *def)
{
	const char *value = prop(key);
	return dup_(value ? value : def);
}

EXPORT int nativeStringsGetPropertyIntDef(const char *key, int def)
{
	const char *value = prop(key);
	return value ? atoi(value) : def;
}

EXPORT int nativeStringsGetPropertyBoolDef(const char *key, int def)
{
	const char *value = prop(key);
	return value ? (!strcmp(value, "1") || !strcmp(value, "true")) : def;
}

EXPORT void nativeSetPermanentProperty(const char *key, const char *value, int server)
{
	if (key && value)
		table_set(&s.permanent, key, value, strlen(value));
}

EXPORT void *nativeGetPermanentProperty(const char *key)
{
	kv_t *kv = table_find(&s.permanent, key);
	return reader_string(kv ? kv->value : "");
}

EXPORT void nativeAddExtraProperties(const char **keys, const char **values, int count)
{
	for (int i = 0; i < count; i++)
		set_prop(keys[i], values[i]);
}

/* ---- local profiles and saves ---- */

EXPORT int nativeProfileGetIndexByName(const char *name)
{
	for (int i = 0; name && i < s.profile_count; i++)
		if (!strcmp(s.profiles[i].name, name))
			return i;
	return -1;
}

EXPORT int nativeProfileNameExists(const char *name) { return nativeProfileGetIndexByName(name) >= 0; }

EXPORT int nativeProfileNewProfile(const char *name)
{
	profile_t *p;
	if (!name || !*name || nativeProfileNameExists(name) || s.profile_count == MAX_PROFILES)
		return -1;
	p = &s.profiles[s.profile_count];
	memset(p, 0, sizeof(*p));
	p->name = strdup(name);
	for (int i = 0; i < MAX_TABLES; i++)
		p->scores[i] = -1;
	if (s.active < 0)
		s.active = s.profile_count;
	return s.profile_count++;
}

EXPORT int nativeProfileRenameActiveProfile(const char *name)
{
	profile_t *p = active_profile();
	if (!p || !name || !*name || nativeProfileNameExists(name))
		return 0;
	free(p->name);
	p->name = strdup(name);
	return 1;
}

EXPORT int nativeProfileGetProfileQty(void) { return s.profile_count; }
EXPORT int nativeProfileGetActiveProfileIndex(void) { return s.active; }

EXPORT void *nativeProfileGetNameByIndex(int index)
{
	return keep(K_NAME, reader_string(index >= 0 && index < s.profile_count ? s.profiles[index].name : ""));
}

/* activating a profile hands its local save to the game's load callback */
EXPORT int nativeProfileActivateProfile(int index)
{
	profile_t *p;
	if (index < 0 || index >= s.profile_count)
		return 0;
	s.active = index;
	p = &s.profiles[index];
	if (s.load_cb && p->save)
		give_load(s.load_cb, p->save, p->save_len);
	return 1;
}

EXPORT int nativeProfileActivateNext(void)
{
	if (s.profile_count > 0)
		nativeProfileActivateProfile((s.active + 1) % s.profile_count);
	return s.active;
}

EXPORT int nativeProfileActivatePrev(void)
{
	if (s.profile_count > 0)
		nativeProfileActivateProfile((s.active + s.profile_count - 1) % s.profile_count);
	return s.active;
}

EXPORT int nativeProfileDeleteProfile(int index)
{
	if (index < 0 || index >= s.profile_count)
		return -1;
	free(s.profiles[index].name);
	free(s.profiles[index].save);
	memmove(&s.profiles[index], &s.profiles[index + 1], sizeof(profile_t) * (s.profile_count - index - 1));
	s.profile_count--;
	if (s.active == index)
		s.active = s.profile_count > 0 ? 0 : -1;
	else if (s.active > index)
		s.active--;
	return 0;
}

EXPORT int nativeProfileDeleteActiveProfile(void) { return nativeProfileDeleteProfile(s.active); }

EXPORT void nativeProfileRegisterLoadCallback(ptr_cb cb) { s.load_cb = cb; }
EXPORT void nativeProfileRegisterSaveCallback(save_cb_t cb) { s.save_cb = cb; }
EXPORT void nativeProfieRegisterLoadFromServerCallback(ptr_cb cb) { s.load_from_server_cb = cb; }
EXPORT void nativeProflieRegisterIsServerSaveExistsCallback(int_cb cb) { s.exists_cb = cb; }
EXPORT void *nativeAllocateMemory(int size) { return malloc(size > 0 ? size : 1); }

EXPORT void nativeProfileSave(void)
{
	profile_t *p = active_profile();
	if (p && take_save(&p->save, &p->save_len))
		logf_("profile %s saved, %d bytes", p->name, p->save_len);
}

/* ---- cloud save: the game's server stands in memory ---- */

EXPORT void nativeProfileSaveToServer(void)
{
	if (take_save(&s.server_save, &s.server_save_len)) {
		s.has_server_save = 1;
		logf_("server save stored, %d bytes", s.server_save_len);
	}
}

EXPORT void nativeProfileLoadFromServer(void)
{
	if (!s.has_server_save) {
		logf_("no server save");
		return;
	}
	if (s.load_from_server_cb)
		give_load(s.load_from_server_cb, s.server_save, s.server_save_len);
}

EXPORT void nativeProfileIsServerSaveExists(void)
{
	if (s.exists_cb)
		s.exists_cb(s.has_server_save);
}

EXPORT void nativeProfileDeleteServerSave(void)
{
	free(s.server_save);
	s.server_save = NULL;
	s.server_save_len = s.has_server_save = 0;
}

/* ---- purchases: the catalogue is the PRODUCTS property (SKUs, comma separated), prices PRICE_<sku> ---- */

EXPORT void nativeProfileRegisterPurchaseStateChangedCallback(purchase_cb_t cb) { s.purchase_cb = cb; }
EXPORT void nativeregisterProductsInfoLoadedCallback(products_cb_t cb) { s.products_cb = cb; }
EXPORT int nativeProfileIsProductSupported(int product) { return product >= 0 && product < product_count(); }
EXPORT int nativeProfileGetProductsCount(int product) { return nativeProfileIsProductSupported(product) ? 0 : -1; }

/* billing answers unpaid: the purchase ends cancelled, with the extra key/values as "`k1`k2" */
EXPORT int nativeProfilePurchaseProduct(int product, const char **keys, const char **values, int count)
{
	char joined[2][2048] = { "", "" };
	char *sku = product_sku(product);
	if (!sku) {
		logf_("purchase: product %d is not in the catalogue", product);
		return 0;
	}
	for (int i = 0; i < count; i++) {
		snprintf(joined[0] + strlen(joined[0]), sizeof(joined[0]) - strlen(joined[0]), "`%s", keys[i]);
		snprintf(joined[1] + strlen(joined[1]), sizeof(joined[1]) - strlen(joined[1]), "`%s", values[i]);
	}
	logf_("purchase %s: not paid", sku);
	free(sku);
	if (s.purchase_cb)
		s.purchase_cb(product, 1, joined[0], joined[1], count);
	return 1;
}

EXPORT void nativerequestProductsInfo(const int *ids, int count)
{
	char **skus = array(count, sizeof(char *)), **prices = array(count, sizeof(char *)), buf[256];
	int n = 0;
	for (int i = 0; i < count; i++) {
		char *sku = product_sku(ids[i]);
		const char *price = sku ? propf(buf, "PRICE_%s", sku) : NULL;
		if (price) {
			skus[n] = sku;
			prices[n++] = strdup(price);
		} else
			free(sku);
	}
	if (s.products_cb)
		s.products_cb(n ? prices : NULL, n ? skus : NULL, n);
	free_split(skus, n);
	free_split(prices, n);
}

EXPORT void nativeRestoreTransactions(int show_window) { logf_("restore transactions: nothing was bought"); }

EXPORT int nativeGetProductIndexBySKU(const char *sku)
{
	char **skus;
	int n = split(prop("PRODUCTS"), ",", &skus), index = -1;
	for (int i = 0; sku && i < n && index < 0; i++)
		if (!strcmp(skus[i], sku))
			index = i;
	free_split(skus, n);
	return index;
}

EXPORT void *nativeGetSKUByProductIndex(int index)
{
	char *sku = product_sku(index);
	void *out = sku ? keep(K_SKU, reader_string(sku)) : NULL;
	free(sku);
	return out;
}

EXPORT void *nativePromotionInfoReadString(int product)
{
	char buf[256], *sku = product_sku(product);
	void **info = calloc(2, sizeof(void *));
	info[0] = sku ? dup_(propf(buf, "PROMO_%s", sku)) : NULL;
	free(sku);
	return info;
}

/* ---- social networks: one local user (SN_USER_NAME), friends from the SN_FRIEND_* lists ---- */

static int network_ok(int n) { return n >= 0 && n < NETWORKS; }

EXPORT int nativeProfileGetSocialNetworkCount(void) { return NETWORKS; }
EXPORT void *nativeProfileGetSocialNetworkName(int n) { return keep(K_NETWORK, reader_string(network_ok(n) ? network_names[n] : "")); }
EXPORT void nativeRegisterNetworkLoginCallBack(int2_cb cb) { s.login_cb = cb; }
EXPORT void nativeRegisterNetworkLogoutCallBack(int2_cb cb) { s.logout_cb = cb; }
EXPORT void nativeRegisterNetworkPublishCallBack(int2_cb cb) { s.publish_cb = cb; }
EXPORT void nativeRegisterFriendListCallBack(friends_cb_t cb) { s.friends_cb = cb; }
EXPORT int nativeIsLogined(int n) { return network_ok(n) && s.logged[n]; }
EXPORT int nativeProfileIsExternalNetworkSupported(int n) { return network_ok(n); }
EXPORT int nativeNetworkSupported(int n) { return network_ok(n); }

EXPORT void nativeProfileNetworkLogin(int n, int progress_bar, int error_message)
{
	if (network_ok(n))
		s.logged[n] = 1;
	if (s.login_cb)
		s.login_cb(network_ok(n) ? 0 : 2, n);
}

EXPORT void nativeProfileNetworkLogout(int n, int progress_bar, int error_message)
{
	if (network_ok(n))
		s.logged[n] = 0;
	if (s.logout_cb)
		s.logout_cb(network_ok(n) ? 0 : 2, n);
}

static void send_friends(const char *names, const char *avatars, const char *ids, const char *scores)
{
	void *list[4] = { reader_string(names), reader_string(avatars), reader_string(ids), reader_string(scores) };
	if (s.friends_cb)
		s.friends_cb(list[0], list[1], list[2], list[3]);
	for (int i = 0; i < 4; i++)
		free(list[i]);
}

/* the signed-in user's own entry comes through the friend list callback */
EXPORT void nativeActiveProfileGetInfo(int n)
{
	const char *name = prop("SN_USER_NAME");
	if (nativeIsLogined(n))
		send_friends(name ? name : "Player", "", "local", "");
}

EXPORT void nativeProfileGetFriendList(int n, int filter, int scoretable, int progress_bar, int error_message)
{
	if (nativeIsLogined(n))
		send_friends(prop("SN_FRIEND_NAMES"), prop("SN_FRIEND_AVATARS"), prop("SN_FRIEND_IDS"), prop("SN_FRIEND_SCORES"));
	else
		send_friends("", "", "", "");
}

EXPORT void nativeSocialNetworkPublish(int n, const char *link, const char *name, const char *caption, const char *description, const char *picture, int progress_bar, int error_message)
{
	logf_("publish on %d: %s %s", n, name ? name : "", link ? link : "");
	if (s.publish_cb)
		s.publish_cb(nativeIsLogined(n) ? 0 : 2, n);
}

EXPORT void nativeSocialNetworkInvite(int n, const char *user_id, const char *message, int progress_bar, int error_message)
{
	logf_("invite on %d to '%s': %s", n, user_id ? user_id : "", message ? message : "");
}

EXPORT void nativeSocialNetworkSubmitData(int n, const char *key, const void *value, int count, int progress_bar, int error_dialog)
{
	char buf[512];
	snprintf(buf, sizeof(buf), "%d/%s", n, key ? key : "");
	table_set(&s.social_data, buf, value, count);
}

EXPORT void nativeSocialNetworkGetData(int n, const char **keys, int key_count, const char *user_id, data_cb_t cb, int progress_bar, int error_message)
{
	char **out_keys = array(key_count, sizeof(char *)), buf[512];
	void **values = array(key_count, sizeof(void *));
	int *lengths = array(key_count, sizeof(int)), count = 0;
	for (int i = 0; i < key_count; i++) {
		kv_t *kv;
		snprintf(buf, sizeof(buf), "%d/%s", n, keys[i] ? keys[i] : "");
		if (!(kv = table_find(&s.social_data, buf)))
			continue;
		out_keys[count] = strdup(keys[i]);
		values[count] = malloc(kv->len + 1);
		memcpy(values[count], kv->value, kv->len);
		lengths[count++] = kv->len;
	}
	if (!count) {
		free(out_keys);
		free(values);
		free(lengths);
	}
	if (cb)
		cb(count ? out_keys : NULL, count ? values : NULL, count ? lengths : NULL, count);
}

/* the address of external network n: its SSURL<n> property */
static const char *network_url(int n)
{
	char buf[32];
	snprintf(buf, sizeof(buf), "SSURL%d", n);
	return prop(buf);
}

EXPORT int nativeProfileIsExternalNetworkURLAvailable(int n) { return network_url(n) != NULL; }
EXPORT void nativeProfileOpenExternalNetworkURL(int n) { logf_("open URL %s", network_url(n) ? network_url(n) : "(none)"); }
EXPORT int nativeProfileIsMoreGamesSupported(void) { return prop("MOREGAMES_URL") != NULL; }
EXPORT void nativeProfileOpenMoreGamesURL(void) { logf_("open URL %s", prop("MOREGAMES_URL") ? prop("MOREGAMES_URL") : "(none)"); }

/* ---- scores: the local profiles are the leaderboard ---- */

EXPORT void nativeRegisterSubmitScoreCallBack(submit_cb_t cb) { s.submit_cb = cb; }
EXPORT void nativeRegisterOnGetScoresCallBack(scores_cb_t cb) { s.scores_cb = cb; }

EXPORT int nativeProfileGetScore(int table)
{
	profile_t *p = active_profile();
	return p && table >= 0 && table < MAX_TABLES ? p->scores[table] : -1;
}

static int rank_of(int table, int score)
{
	int rank = 1;
	for (int i = 0; i < s.profile_count; i++)
		if (s.profiles[i].scores[table] > score)
			rank++;
	return rank;
}

EXPORT void nativeSubmitScores(int table, int score, int network, int progress_bar, int error_message)
{
	profile_t *p = active_profile();
	int rank;
	if (!p || table < 0 || table >= MAX_TABLES) {
		if (s.submit_cb)
			s.submit_cb(-1, -1, -1, -1);
		return;
	}
	p->scores[table] = score;
	rank = rank_of(table, score);
	if (s.submit_cb)
		s.submit_cb(0, rank, rank, rank);
}

/* rows from top_offset (top_count of them, all when 0 or less), best first; own marks the active profile */
EXPORT void nativeGetScores(int table, int network, int top_offset, int top_count, int above_count, int below_count, int progress_bar, int error_message)
{
	int order[MAX_PROFILES], n = 0, count = 0, own = -1;
	if (!s.scores_cb)
		return;
	for (int i = 0; table >= 0 && table < MAX_TABLES && i < s.profile_count; i++)
		if (s.profiles[i].scores[table] >= 0)
			order[n++] = i;
	for (int i = 1; i < n; i++)
		for (int j = i; j > 0 && s.profiles[order[j]].scores[table] > s.profiles[order[j - 1]].scores[table]; j--) {
			int t = order[j]; order[j] = order[j - 1]; order[j - 1] = t;
		}
	int *positions = array(n, sizeof(int));
	char **names = array(n, sizeof(char *)), **scores = array(n, sizeof(char *)), buf[32];
	for (int i = top_offset < 0 ? 0 : top_offset; i < n && (top_count <= 0 || count < top_count); i++, count++) {
		profile_t *p = &s.profiles[order[i]];
		positions[count] = rank_of(table, p->scores[table]);
		names[count] = strdup(p->name);
		snprintf(buf, sizeof(buf), "%d", p->scores[table]);
		scores[count] = strdup(buf);
		if (order[i] == s.active)
			own = count;
	}
	if (!count) {
		free(names);
		free(scores);
	}
	s.scores_cb(0, positions, count ? names : NULL, count ? scores : NULL, count, own);
	free(positions);
}

/* ---- achievements ---- */

EXPORT void nativeRegisterSyncAchievementsCallBack(achievements_cb_t cb) { s.achievements_cb = cb; }
EXPORT void nativeRegisterShowAchievementsCallBack(int_cb cb) { s.show_achievements_cb = cb; }

/* merged by id, the higher value kept; the callback gets every achievement known */
EXPORT void nativeProfileSyncAchievements(int network, const int *ids, const int *values, int count, int progress_bar, int error_message)
{
	for (int i = 0; i < count; i++) {
		int j = 0;
		while (j < s.ach_count && s.ach_id[j] != ids[i])
			j++;
		if (j == s.ach_count) {
			if (s.ach_count == MAX_ACHIEVEMENTS)
				continue;
			s.ach_id[s.ach_count] = ids[i];
			s.ach_value[s.ach_count++] = values[i];
		} else if (values[i] > s.ach_value[j])
			s.ach_value[j] = values[i];
	}
	if (s.achievements_cb)
		s.achievements_cb(0, s.ach_id, s.ach_value, s.ach_count);
}

EXPORT void nativeShowAchievements(int network, int progress_bar, int error_message)
{
	logf_("show achievements on %d: %d known", network, s.ach_count);
	if (s.show_achievements_cb)
		s.show_achievements_cb(0);
}

/* ---- offers (OFFERS ids, OFFER_<id>_DESC/_URL/_IMAGE/_BONUSES), bonuses (BONUSES k;v|k;v), server time ---- */

EXPORT void nativeGetOffersCompletedRegisterCB(offers_cb_t cb) { s.offers_cb = cb; }

EXPORT void nativeGetOffers(void)
{
	char **ids, **fields[4], buf[256];
	const char *names[4] = { "OFFER_%s_DESC", "OFFER_%s_URL", "OFFER_%s_IMAGE", "OFFER_%s_BONUSES" };
	int n = split(prop("OFFERS"), ",", &ids);
	for (int f = 0; f < 4; f++) {
		fields[f] = array(n, sizeof(char *));
		for (int i = 0; i < n; i++) {
			const char *value = propf(buf, names[f], ids[i]);
			fields[f][i] = strdup(value ? value : "");
		}
	}
	if (s.offers_cb)
		s.offers_cb(n, n ? ids : fields[0], fields[0], fields[1], fields[2], fields[3]);
	free_split(ids, n);
	for (int f = 0; f < 4; f++)
		free_split(fields[f], n);
}

EXPORT void nativeSetBonusesCB(bonuses_cb_t cb) { s.bonuses_cb = cb; }
EXPORT int nativeIsBonusesSupported(void) { return prop("BONUSES") != NULL; }

EXPORT void nativeCheckBonuses(int num)
{
	char **pairs;
	int n = split(prop("BONUSES"), "|", &pairs), count = 0;
	char **keys = array(n, sizeof(char *)), **values = array(n, sizeof(char *));
	for (int i = 0; i < n; i++) {
		char *sep = strchr(pairs[i], ';');
		if (!sep)
			continue;
		*sep = 0;
		keys[count] = strdup(pairs[i]);
		values[count++] = strdup(sep + 1);
	}
	free_split(pairs, n);
	if (s.bonuses_cb)
		s.bonuses_cb(keys, values, count);
	else {
		free_split(keys, count);
		free_split(values, count);
	}
}

EXPORT int nativeIsPromocodeSupported(void) { return prop("PROMOCODE_URL") != NULL; }
EXPORT void NativeShowPromocodeForm(void) { logf_("promocode form %s", prop("PROMOCODE_URL") ? prop("PROMOCODE_URL") : "(none)"); }
EXPORT void nativeSetGetServerTimeCB(time_cb_t cb) { s.time_cb = cb; }

EXPORT void nativeGetServerTime(int network)
{
	if (s.time_cb)
		s.time_cb((int64_t)time(NULL), 1);
}

/* ---- device and app ---- */

EXPORT void nativeAnalyticsTrack(const char *event, const char *params)
{
	logf_("analytics %s %s", event ? event : "", params ? params : "");
}

EXPORT char *nativeGetAppVersion(void) { return dup_(prop("version") ? prop("version") : "1.0"); }
EXPORT int nativeIsDemoVersion(void) { return 1; }
EXPORT void nativeShowDemoDialog(void) { logf_("demo dialog: the full version is not licensed"); }
EXPORT int nativeIsDefUp(void) { return 0; }
EXPORT int nativeShowRateMe(void) { logf_("rate me dialog"); return 1; }
EXPORT int nativeIsScreenBlocked(void) { return s.sa_shown; }
EXPORT int nativeIsGUIFullscreen(void) { return s.sa_shown || s.ad_visible[1]; }
EXPORT int nativeIsOnline(void) { return 1; }
EXPORT void nativeDispatchEvents(void) {}
EXPORT void nativeShowPopUp(const char *message) { logf_("popup: %s", message ? message : ""); }
EXPORT void nativeActionParams(int error, int progress_bar) {}
EXPORT int nativeCheatOn(void) { return 0; }

EXPORT void *nativeConnectionInfoType(void)
{
	static connection_t info = { 1, 1, "WIFI", 0, "" };
	return &info;
}

EXPORT void *nativeGetDeviceID(void)
{
	char id[128] = "unknown";
	FILE *f = fopen("/etc/machine-id", "r");
	if (f) {
		if (fgets(id, sizeof(id), f))
			id[strcspn(id, "\r\n")] = 0;
		fclose(f);
	}
	return keep(K_DEVICE, reader_string(id));
}

EXPORT const char *nativeGetManifestMetadata(const char *key)
{
	const char *value = prop(key);
	return keep(K_META, strdup(value ? value : ""));
}

/* decoded with stb_image into {RGBA pixels, width, height}; NULL when the data is no image */
EXPORT image32_t *nativeLoadTexture(const unsigned char *data, int size)
{
	int w, h, n;
	unsigned char *pixels = data ? stbi_load_from_memory(data, size, &w, &h, &n, 4) : NULL;
	image32_t *image;
	if (!pixels) {
		logf_("texture not decoded: %s", stbi_failure_reason());
		return NULL;
	}
	image = malloc(sizeof(image32_t));
	image->pixels = pixels;
	image->width = w;
	image->height = h;
	return image;
}
