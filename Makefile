# make deps: installs what a clean Debian machine lacks (as root); make: builds; make test; make run.
SITE = src/bin/Site.dll
STANDIN = stubs/bin/TdsServer.exe

all: $(SITE) $(STANDIN)

$(SITE): src/*.cs stubs/Discuz.cs
	mkdir -p src/bin
	mcs -target:library -nowarn:105,414 -out:$@ -r:System.Web.dll -r:System.Data.dll -r:System.Configuration.dll $^

$(STANDIN): stubs/TdsServer.cs
	mkdir -p stubs/bin
	mcs -out:$@ -r:System.Data.dll -r:Mono.Data.Sqlite.dll $<

deps:
	apt-get update
	DEBIAN_FRONTEND=noninteractive apt-get install -y mono-devel mono-fastcgi-server4 nginx \
		libmono-sqlite4.0-cil libmono-i18n4.0-all sqlite3 curl

test: all
	bash tests/run.sh

run: all
	./run.sh

.PHONY: all deps test run
