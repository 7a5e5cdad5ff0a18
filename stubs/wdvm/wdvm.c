/* Stand-in for the WinDev virtual machine (the WLangage VM): not the real engine, only what WLangage.Runtime calls of it. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>

/* One value and one call's values, laid out as WLangage.Runtime's CAny and CParamList. */
typedef struct { int64_t valeur, classe; uint16_t type, special; int32_t contexte; } CAny;
typedef struct { CAny* valeurs; int32_t nombre; CAny* retour; } CParamList;
typedef void (*PROCEDURE)(void* objet, CParamList* params);

static int g_ouvert, g_contextes, g_contexte;
int wdvm_liberes;          /* objects the VM released */
char wdvm_releve[4096];    /* what wdvm_Releve received, as much as fits */

static int existe(const char* chemin)
{
	FILE* f = fopen(chemin, "rb");
	if (f != NULL) fclose(f);
	return f != NULL;
}

/* Opens a WDL library: the new context's handle, 0 when it cannot be opened. */
int wdvm_Ouvre(const char* wdl, int langue)
{
	if (!existe(wdl)) return 0;
	g_ouvert = 1;
	return ++g_contextes;
}

/* Runs a project: what it returns (the number its file holds), -1 without the library, -2 without the project. */
int wdvm_Execute(const char* wdl, int langue, const char* wdp)
{
	int code = 0;
	FILE* f;
	if (!existe(wdl)) return -1;
	if ((f = fopen(wdp, "rb")) == NULL) return -2;
	if (fscanf(f, "%d", &code) != 1) code = 0;
	fclose(f);
	return code;
}

void* wdvm_Contexte(void) { return &g_contexte; }

void wdvm_Termine(void) { g_ouvert = 0; }

void wdvm_Libere(int contexte, void* objet)
{
	if (g_ouvert && contexte > 0 && contexte <= g_contextes) wdvm_liberes++;
}

void wdvm_Appelle(void* contexte, PROCEDURE procedure, void* objet, CParamList* params)
{
	if (g_ouvert && contexte == &g_contexte) procedure(objet, params);
}

static double nombre(const CAny* v)
{
	const void* p = &v->valeur;
	switch (v->type)
	{
	case 1: case 8: return *(const int32_t*)p;
	case 2: return *(const uint8_t*)p;
	case 3: return *(const uint16_t*)p;
	case 4: return *(const uint32_t*)p;
	case 5: return (double)*(const uint64_t*)p;
	case 6: return *(const int8_t*)p;
	case 7: return *(const int16_t*)p;
	case 11: return *(const float*)p;
	case 12: return *(const double*)p;
	case 13: return *(const int64_t*)p / 10000.0;
	default: return (double)v->valeur;
	}
}

/* Compiled WLangage procedures. */
void wdvm_Somme(void* objet, CParamList* params)
{
	double somme = 0;
	for (int i = 0; i < params->nombre; i++) somme += nombre(&params->valeurs[i]);
	params->retour->type = 12;
	memcpy(&params->retour->valeur, &somme, sizeof somme);
}

void wdvm_Concatene(void* objet, CParamList* params)
{
	size_t n = 0, l;
	uint16_t* resultat = malloc(sizeof(uint16_t));
	for (int i = 0; i < params->nombre; i++)
	{
		const uint16_t* s = (const uint16_t*)(intptr_t)params->valeurs[i].valeur;
		if (params->valeurs[i].type != 16) continue;
		for (l = 0; s[l]; l++) ;
		resultat = realloc(resultat, (n + l + 1) * sizeof(uint16_t));
		memcpy(resultat + n, s, l * sizeof(uint16_t));
		n += l;
	}
	resultat[n] = 0;
	params->retour->type = 16;
	params->retour->special = 1;
	params->retour->valeur = (int64_t)(intptr_t)resultat;
}

void wdvm_Releve(void* objet, CParamList* params)
{
	char* fin = wdvm_releve + strlen(wdvm_releve), * bout = wdvm_releve + sizeof wdvm_releve;
	snprintf(fin, bout - fin, "%d:", params->nombre);
	for (int i = 0; i < params->nombre; i++) fin += strlen(fin), snprintf(fin, bout - fin, i ? ",%d" : "%d", params->valeurs[i].type);
	fin += strlen(fin), snprintf(fin, bout - fin, ";");
	params->retour->type = 8;
	params->retour->valeur = params->nombre;
}
