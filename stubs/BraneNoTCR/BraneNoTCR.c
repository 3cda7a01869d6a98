/*
 * Stand-in for BraneNoTCR.dll, the driver of the timecode reader. The real driver ships with the
 * device and runs on Windows only; this one lets the program's driver calls and CTCRStateInfo run
 * without the device. It is not the driver: it never sets this machine's clock.
 *
 * The IRIG signal it "decodes" is a key=value text file named by the environment variable
 * TCR_INPUT, read again on every call, so it can change between calls:
 *   source            IRIG source (0 none, 1 TCG1, 2 TCG2, 3 generic)
 *   status            receiver status
 *   offset_ms         IRIG time minus the PC clock, in milliseconds
 *   error_ms          millisecond error (strtod: nan and inf can be given)
 *   outlier           outliers discarded
 *   read_error        read error location
 *   calibrating, fit_sec, slope, intercept, fit_error   the fit
 *   clock_sets, quantum_delta, delta_accumulator        the clock adjustment counts
 * A missing key is 0. No readable file means no reader attached.
 *
 * Built with: cc -shared -fPIC -o BraneNoTCR.dll BraneNoTCR.c
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define TCR_SUCCESS 0
#define TCR_FAIL 1

typedef struct
{
	int source, status, outlier, read_error, calibrating, clock_sets, quantum_delta, delta_accumulator;
	long long offset_ms;
	double error_ms, slope, intercept, fit_error;
	uint64_t fit_sec;
} tcr_input;

static int _running;
static time_t _startedAt;
static int _synchronizing;
static int _genericIRIGYearOption, _genericIRIGYear;
static int _algorithm;
static double _algorithmParameters[4];
static double _outlierRejectionThreshold;
static int _forceGenericIRIG, _synchronizeWhenTracking;

/* Reads the input file into in; returns 1 when it could be read, else 0 with every value 0. */
static int read_input(tcr_input *in)
{
	const char *path = getenv("TCR_INPUT");
	FILE *f = path ? fopen(path, "r") : NULL;
	char line[256];

	memset(in, 0, sizeof *in);
	if (f == NULL)
	{
		return 0;
	}

	while (fgets(line, sizeof line, f) != NULL)
	{
		char *value = strchr(line, '=');
		if (value == NULL)
		{
			continue;
		}
		*value++ = '\0';

#define INT_KEY(name) if (strcmp(line, #name) == 0) in->name = atoi(value);
#define DOUBLE_KEY(name) if (strcmp(line, #name) == 0) in->name = strtod(value, NULL);
		INT_KEY(source) INT_KEY(status) INT_KEY(outlier) INT_KEY(read_error) INT_KEY(calibrating)
		INT_KEY(clock_sets) INT_KEY(quantum_delta) INT_KEY(delta_accumulator)
		DOUBLE_KEY(error_ms) DOUBLE_KEY(slope) DOUBLE_KEY(intercept) DOUBLE_KEY(fit_error)
		if (strcmp(line, "offset_ms") == 0) in->offset_ms = strtoll(value, NULL, 10);
		if (strcmp(line, "fit_sec") == 0) in->fit_sec = strtoull(value, NULL, 10);
	}

	fclose(f);
	return 1;
}

/* The calls of class TCR. */

int TCRStart(void)
{
	tcr_input in;

	if (!read_input(&in))
	{
		return TCR_FAIL;
	}

	_running = 1;
	_synchronizing = 0;
	_startedAt = time(NULL);
	return TCR_SUCCESS;
}

int TCRIsRunning(void)
{
	return _running;
}

int TCRStop(void)
{
	_running = 0;
	_synchronizing = 0;
	return TCR_SUCCESS;
}

int TCRQuery(int *dayOfYear, int *year, int *month, int *day, int *hour, int *minute, int *second,
	int *milliseconds, int *receiverStatus, int *irigSource)
{
	tcr_input in;
	struct timespec now;
	struct tm t;
	long long ms;
	time_t seconds;

	if (!_running || !read_input(&in))
	{
		return TCR_FAIL;
	}

	clock_gettime(CLOCK_REALTIME, &now);
	ms = (long long)now.tv_sec * 1000 + now.tv_nsec / 1000000 + in.offset_ms;
	seconds = (time_t)(ms / 1000);
	gmtime_r(&seconds, &t);

	*dayOfYear = t.tm_yday + 1;
	*year = t.tm_year + 1900;
	*month = t.tm_mon;	/* zero-based, as the driver gives it */
	*day = t.tm_mday;
	*hour = t.tm_hour;
	*minute = t.tm_min;
	*second = t.tm_sec;
	*milliseconds = (int)(ms % 1000);
	*receiverStatus = in.status;
	*irigSource = in.source;
	return TCR_SUCCESS;
}

int TCRSecondsSinceReset(void)
{
	return _running ? (int)(time(NULL) - _startedAt) : 0;
}

int TCRBeginSynchronizingSystemClock(void)
{
	tcr_input in;

	if (!_running || !read_input(&in) || in.source == 0)
	{
		return TCR_FAIL;
	}

	_synchronizing = 1;
	return TCR_SUCCESS;
}

int TCRStopSynchronizingSystemClock(void)
{
	_synchronizing = 0;
	return TCR_SUCCESS;
}

int TCRIsSystemClockSychronized(void)
{
	tcr_input in;

	return _synchronizing && read_input(&in) && in.source != 0;
}

void TCRSynchronizeWhenTracking(int synchronizeWhenTracking)
{
	_synchronizeWhenTracking = synchronizeWhenTracking;
}

int TCRSetGenericIRIGOptions(int genericIRIGYearOption, int year)
{
	_genericIRIGYearOption = genericIRIGYearOption;
	_genericIRIGYear = year;
	return TCR_SUCCESS;
}

int TCRGetGenericIRIGOptions(int *genericIRIGYearOption, int *year)
{
	*genericIRIGYearOption = _genericIRIGYearOption;
	*year = _genericIRIGYear;
	return TCR_SUCCESS;
}

/* The calls of class CTCREx. */

int TCRQueryPerformance(double *millisecondError, int *outlierDiscarded)
{
	tcr_input in;
	int ok = read_input(&in);

	*millisecondError = in.error_ms;
	*outlierDiscarded = in.outlier;
	return ok ? TCR_SUCCESS : TCR_FAIL;
}

int TCRQueryFit(int *calibrating, uint64_t *sec, double *slope, double *intercept, double *fitError)
{
	tcr_input in;
	int ok = read_input(&in);

	*calibrating = in.calibrating;
	*sec = in.fit_sec;
	*slope = in.slope;
	*intercept = in.intercept;
	*fitError = in.fit_error;
	return ok ? TCR_SUCCESS : TCR_FAIL;
}

int TCRQueryClockSetCount(int *clockSetCount)
{
	tcr_input in;
	int ok = read_input(&in);

	*clockSetCount = in.clock_sets;
	return ok ? TCR_SUCCESS : TCR_FAIL;
}

int TCRQueryQuantumDelta(int *quantumDelta)
{
	tcr_input in;
	int ok = read_input(&in);

	*quantumDelta = in.quantum_delta;
	return ok ? TCR_SUCCESS : TCR_FAIL;
}

int TCRGetDeltaAccumulator(int *deltaAccumulator)
{
	tcr_input in;
	int ok = read_input(&in);

	*deltaAccumulator = in.delta_accumulator;
	return ok ? TCR_SUCCESS : TCR_FAIL;
}

int TCRReadErrorLocation(int *readErrorLocation)
{
	tcr_input in;
	int ok = read_input(&in);

	*readErrorLocation = in.read_error;
	return ok ? TCR_SUCCESS : TCR_FAIL;
}

int TCRGetOutlierRejectionThreshold(double *outlierRejectionThreshold)
{
	*outlierRejectionThreshold = _outlierRejectionThreshold;
	return TCR_SUCCESS;
}

int TCRSetOutlierRejectionThreshold(double outlierRejectionThreshold)
{
	_outlierRejectionThreshold = outlierRejectionThreshold;
	return TCR_SUCCESS;
}

int TCRForceGenericIRIG(int forceGenericIRIG)
{
	_forceGenericIRIG = forceGenericIRIG;
	return TCR_SUCCESS;
}

int TCRSetAlgorithm(int alg)
{
	_algorithm = alg;
	return TCR_SUCCESS;
}

int TCRGetAlgorithm(int *alg)
{
	*alg = _algorithm;
	return TCR_SUCCESS;
}

int TCRSetAlgorithmParameters(double alpha, double beta, double gamma, double delta)
{
	_algorithmParameters[0] = alpha;
	_algorithmParameters[1] = beta;
	_algorithmParameters[2] = gamma;
	_algorithmParameters[3] = delta;
	return TCR_SUCCESS;
}

int TCRGetAlgorithmParameters(double *alpha, double *beta, double *gamma, double *delta)
{
	*alpha = _algorithmParameters[0];
	*beta = _algorithmParameters[1];
	*gamma = _algorithmParameters[2];
	*delta = _algorithmParameters[3];
	return TCR_SUCCESS;
}
